/*
 * Holds the state shared between the import screen and its adapter: the current Mode, the lists
 * fetched for each level, search lists, the chosen institution and class, and the four selection
 * lists the import sends. The constructor fills every list and both current objects with empty
 * instances, so no reader starts from null. Selection helpers find entries by identity fields,
 * mark and append entries, and remove them by index, and GetNumberOfSelected totals the marked
 * entries.
 */
using System.Collections.Generic;
using BelteLor.Data.Import;
using BelteLor.Activities.Channel;

namespace BelteLor.AdapterShares
{
	public class ImportToChannelAdapterShare
	{
		public ImportToChannelAdapterShare ()
		{
			Classes          = new List<Class>         ();
			ClassesSearch    = new List<Class>         ();
			CurrentClass     = new Class               ();
			CurrentInstitution = new Institution       ();
			Initial          = new List<string>        ();
			Institutions     = new List<Institution>   ();
			Personnel        = new List<Person>        ();
			PersonnelSearch  = new List<Person>        ();
			Pupils           = new List<Person>        ();
			PupilsSearch     = new List<Person>        ();
			ClassesSelected  = new List<Class>         ();
			PersonnelSelected = new List<Person>       ();
			PupilsSelected   = new List<Person>        ();
			FoundUsers       = new List<Person>        ();
		}

		public ImportToChannelMode   Mode               { get; set; }

		public List<string>          Initial            { get; set; }
		public List<Person>          Personnel          { get; set; }
		public List<Person>          PersonnelSearch    { get; set; }
		public List<Person>			 PersonnelSelected  { get; set; }
		public List<Institution>     Institutions       { get; set; }
		public List<Class>           Classes            { get; set; }
		public List<Class>           ClassesSearch      { get; set; }
		public List<Class>           ClassesSelected    { get; set; }
		public List<Person>          Pupils             { get; set; }
		public List<Person>          PupilsSearch       { get; set; }
		public List<Person>			 PupilsSelected     { get; set; }
		public List<Person>			 FoundUsers         { get; set; }

		public Institution           CurrentInstitution { get; set; }
		public Class                 CurrentClass       { get; set; }

		public bool                  IsDoingSearch      { get; set; }

		#region Selected

		/// <summary>
		/// Returns the index of a selected class in the same institution with the same name, or -1;
		/// classes match by these fields, not by reference.
		/// </summary>
		public int ContainsClass (Class cls)
		{
			int returnValue = -1;

			for (int i = 0; i < ClassesSelected.Count; i++) {
				if (cls.Institution.Id == ClassesSelected [i].Institution.Id && cls.Name == ClassesSelected [i].Name) {
					returnValue = i;
					break;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Pupils and personnel match by UserId alone; -1 means not selected.
		/// </summary>
		public int ContainsPupil (Person pupil)
		{
			int returnValue = -1;

			for (int i = 0; i < PupilsSelected.Count; i++) {
				if (pupil.UserId == PupilsSelected [i].UserId) {
					returnValue = i;
					break;
				}
			}

			return returnValue;
		}

		public int ContainsPersonnel (Person personnel)
		{
			int returnValue = -1;

			for (int i = 0; i < PersonnelSelected.Count; i++) {
				if (personnel.UserId == PersonnelSelected [i].UserId) {
					returnValue = i;
					break;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Marks the class Selected and appends it without a duplicate check; call ContainsClass
		/// first to avoid adding it twice.
		/// </summary>
		public void AddClass (Class cls)
		{
			cls.Selected = true;
			ClassesSelected.Add (cls);
		}

		public void AddPupil (Person pupil)
		{
			pupil.Selected = true;
			PupilsSelected.Add (pupil);
		}

		public void AddPersonnel (Person personnel)
		{
			personnel.Selected = true;
			PersonnelSelected.Add (personnel);
		}

		/// <summary>
		/// row is an index into ClassesSelected, such as one returned by ContainsClass; -1 or an
		/// index past the end throws ArgumentOutOfRangeException. The removed entry's Selected flag
		/// is left as it was.
		/// </summary>
		public void RemoveClass (int row)
		{
			ClassesSelected.RemoveAt (row);
		}

		public void RemovePupil (int row)
		{
			PupilsSelected.RemoveAt (row);
		}

		public void RemovePersonnel (int row)
		{
			PersonnelSelected.RemoveAt (row);
		}

		#endregion

		#region Convenience

		/// <summary>
		/// Counts only entries whose Selected flag is set, across the three selection lists and
		/// FoundUsers; two selected classes, one of them unflagged, plus one flagged found user
		/// gives 2.
		/// </summary>
		public int GetNumberOfSelected ()
		{
			int number = 0;

			foreach (var c in ClassesSelected) {
				if (c.Selected) {
					number++;
				}
			}

			foreach (var p in PersonnelSelected) {
				if (p.Selected) {
					number++;
				}
			}

			foreach (var p in PupilsSelected) {
				if (p.Selected) {
					number++;
				}
			}

			foreach (var p in FoundUsers) {
				if (p.Selected) {
					number++;
				}
			}

			return number;
		}

		#endregion
	}
}
