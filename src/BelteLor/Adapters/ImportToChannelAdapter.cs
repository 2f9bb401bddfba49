/*
 * Feeds one list view whose rows change with the import mode held in a shared
 * ImportToChannelAdapterShare: starting entries, personnel, institutions, classes, the pupils of
 * one class, or a basket of everything picked. Count and GetView read the same share lists and
 * switch to the search lists while IsDoingSearch is set, so row positions line up with what Count
 * measured. Row buttons carry their position in Tag. The nested click listeners read it back and
 * add or remove entries in the share's selected lists. The select listener then raises UpdateMenu.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using BelteLor.AdapterShares;
using BelteLor.Data;

namespace BelteLor.Adapters
{
	public class ImportToChannelAdapter : BaseAdapter
	{
		private Context				mContext;
		private LayoutInflater		mInflater;
		
		private ImportToChannelAdapterShare	mShare;
		
		public ImportToChannelAdapter(Context context, ImportToChannelAdapterShare share)
		{
			mContext = context;
			mShare = share;
			mInflater = (LayoutInflater)mContext.GetSystemService(Context.LayoutInflaterService);
		}
		
		/// <summary>
		/// Raised at the end of every select-button tap, in any mode, when a handler is attached.
		/// </summary>
		public event System.Action			UpdateMenu;

		public override int Count
		{
			get
			{
				int	count = 0;

				switch(mShare.Mode)
				{
				case Activities.Channel.ImportToChannelMode.Initial:
					// A login whose function is "elev" sees a single row in the initial list, none
					// while Initial is still loading.
					if (DataManager.Instance.CurrentLogin.Function.ToLower() == "elev")
					{
						count = Math.Min(1, mShare.Initial.Count);
					}
					else
					{
						count = mShare.Initial.Count;
					}
					break;

				case Activities.Channel.ImportToChannelMode.Personnel:

					if (!mShare.IsDoingSearch)
						count = mShare.Personnel.Count;
					else
						count = mShare.PersonnelSearch.Count;
					break;
					
				case Activities.Channel.ImportToChannelMode.Institutions:
					count = mShare.Institutions.Count;
					break;
				
				case Activities.Channel.ImportToChannelMode.Classes:

					if (!mShare.IsDoingSearch)
						count = mShare.Classes.Count;
					else
						count = mShare.ClassesSearch.Count;
					break;
					
				case Activities.Channel.ImportToChannelMode.Pupils:
					
					if (!mShare.IsDoingSearch)
						count = mShare.Pupils.Count + 1; // the +1 is for Tilføj alle
					else
						count = mShare.PupilsSearch.Count;
					break;
				
				// Basket rows are consecutive sections in this order: selected classes, selected
				// personnel, selected pupils, then found users. GetView and the delete listener
				// split positions using the same boundaries.
				case Activities.Channel.ImportToChannelMode.Basket:
					count = mShare.ClassesSelected.Count + 
							mShare.PersonnelSelected.Count + 
							mShare.PupilsSelected.Count +
							mShare.FoundUsers.Count;
					break;
				}

				return count;
			}
		}
		
		/// <summary>
		/// Rows are not backed by item objects; callers and listeners work from the position and
		/// the share's lists.
		/// </summary>
		public override Java.Lang.Object GetItem (int position)
		{
			return null;
		}
		
		public override long GetItemId (int position)
		{
			return position;
		}

		#region Holder

		class ViewHolder : Java.Lang.Object
		{
			public TextView				txtSection;
			public TextView				txtTitle;
			public ToggleButton			btnSelected;
			public Button				btnDelete;
		};
		
		#endregion

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			ViewHolder		holder;

			// A new row view stores its holder under the layout id as tag key, and a recycled view
			// reuses that holder, so each view's widgets are looked up once. Both buttons are made
			// non-focusable so that taps on the row body still reach the list.
			if (convertView == null)
			{
				convertView = mInflater.Inflate(Resource.Layout.listview_item_import_personnel, parent, false);
				holder = new ViewHolder();
				holder.txtSection = convertView.FindViewById<TextView>(Resource.Id.txtSection);
				holder.txtTitle= convertView.FindViewById<TextView>(Resource.Id.txtTitle);
				holder.btnSelected = convertView.FindViewById<ToggleButton>(Resource.Id.btnPickForImport);
				holder.btnSelected.Focusable = false;
				holder.btnDelete = convertView.FindViewById<Button>(Resource.Id.btnDelete);
				holder.btnDelete.Focusable = false;
				convertView.SetTag(Resource.Layout.listview_item_import_personnel, holder);
			}
			else
			{
				holder = (ViewHolder)convertView.GetTag(Resource.Layout.listview_item_import_personnel);
			}

			// Every branch sets the visibility of all three optional widgets, because a recycled
			// view may come from a row of another mode or section.
			switch(mShare.Mode)
			{
			case Activities.Channel.ImportToChannelMode.Initial:
				holder.txtSection.Visibility = ViewStates.Gone;
				holder.btnDelete.Visibility = ViewStates.Gone;
				holder.btnSelected.Visibility = ViewStates.Gone;
				holder.txtTitle.Text = mShare.Initial[position];
				break;

			case Activities.Channel.ImportToChannelMode.Personnel:
				holder.txtSection.Visibility = ViewStates.Gone;
				holder.btnDelete.Visibility = ViewStates.Gone;
				holder.btnSelected.Visibility = ViewStates.Visible;

				BelteLor.Data.Import.Person person = null;

				if (!mShare.IsDoingSearch)
					person = mShare.Personnel[position];
				else
					person = mShare.PersonnelSearch[position];

				holder.txtTitle.Text = person.Name;
				// The Contains calls return an index into the share's selection, with -1 meaning
				// not selected.
				holder.btnSelected.Checked = mShare.ContainsPersonnel(person) != -1;
				break;
				
			case Activities.Channel.ImportToChannelMode.Institutions:
				holder.txtSection.Visibility = ViewStates.Gone;
				holder.btnDelete.Visibility = ViewStates.Gone;
				holder.btnSelected.Visibility = ViewStates.Gone;
				
				BelteLor.Data.Import.Institution institution = mShare.Institutions[position];
				holder.txtTitle.Text = institution.Name;
				break;
				
			case Activities.Channel.ImportToChannelMode.Classes:
				holder.txtSection.Visibility = ViewStates.Gone;
				holder.btnDelete.Visibility = ViewStates.Gone;
				holder.btnSelected.Visibility = ViewStates.Gone;

				BelteLor.Data.Import.Class currentClass = null;

				if (!mShare.IsDoingSearch)
					currentClass = mShare.Classes[position];
				else
					currentClass = mShare.ClassesSearch[position];

				holder.txtTitle.Text = currentClass.Name;
				holder.btnSelected.Checked = mShare.ContainsClass(currentClass) != -1;
				break;
				
			case Activities.Channel.ImportToChannelMode.Pupils:
				holder.txtSection.Visibility = ViewStates.Gone;
				holder.btnDelete.Visibility = ViewStates.Gone;
				holder.btnSelected.Visibility = ViewStates.Visible;

				// Outside search, row 0 is the add-all row and pupil rows are shifted by one, so
				// position 3 shows Pupils[2]. The add-all toggle is on when the current class as a
				// whole is selected. In search mode there is no add-all row, and positions map
				// straight onto PupilsSearch.
				if (position == 0 && !mShare.IsDoingSearch)
				{
					holder.txtTitle.Text = "Tilføj alle";
					holder.btnSelected.Checked = mShare.ContainsClass(mShare.CurrentClass) != -1;
				}
				else
				{
					BelteLor.Data.Import.Person pupil = null;

					if (!mShare.IsDoingSearch)
						pupil = mShare.Pupils[position - 1];
					else
						pupil = mShare.PupilsSearch[position];

					holder.txtTitle.Text = pupil.Name;
					holder.btnSelected.Checked = mShare.ContainsPupil(pupil) != -1;
				}
				break;

			case Activities.Channel.ImportToChannelMode.Basket:
				holder.txtSection.Visibility = ViewStates.Gone;
				holder.btnDelete.Visibility = ViewStates.Visible;
				holder.btnSelected.Visibility = ViewStates.Gone;
				holder.btnDelete.Tag = position;
				// The delete button is tagged with the row position and gets a new listener each
				// time the row is bound, so a recycled view acts on the row it now shows.
				holder.btnDelete.SetOnClickListener(new DeleteButtonClickListener(mShare, this));

				int		iClasses = mShare.ClassesSelected.Count;
				int		iPersonnel = mShare.PersonnelSelected.Count;
				int		iPupils = mShare.PupilsSelected.Count;

				// Worked example: with 2 classes, 1 person, 3 pupils and 2 found users, Count is
				// 8. Positions 0–1 are classes, 2 is personnel, 3–5 are pupils (index = position −
				// 3), and 6–7 are found users (index = position − 6). Only the first row of each
				// section shows its heading; txtSection was hidden above for the other rows.
				if (position <= iClasses - 1)
				{
					if (position == 0)
					{
						holder.txtSection.Visibility = ViewStates.Visible;
						holder.txtSection.Text = "Klasser";
					}
					holder.txtTitle.Text = mShare.ClassesSelected[position].Name;
					
					break;
				}
				
				if ((position > iClasses - 1) && (position <= (iClasses + iPersonnel - 1)))
				{
					if ((position - iClasses) == 0)
					{
						holder.txtSection.Visibility = ViewStates.Visible;
						holder.txtSection.Text = "Personale";
					}
					holder.txtTitle.Text = mShare.PersonnelSelected[position - iClasses].Name;
					break;
				}
				
				if ((position > (iClasses + iPersonnel - 1)) && (position <= (iClasses + iPersonnel + iPupils - 1)))
				{
					if ((position - iClasses - iPersonnel) == 0)
					{
						holder.txtSection.Visibility = ViewStates.Visible;
						holder.txtSection.Text = "Elever";
					}
					holder.txtTitle.Text = mShare.PupilsSelected[position - iClasses - iPersonnel].Name;
					break;
				}
				else
				{
					// Any position past the pupils section falls to found users.
					if ((position - iClasses - iPersonnel - iPupils) == 0)
					{
						holder.txtSection.Visibility = ViewStates.Visible;
						holder.txtSection.Text = "Brugere";
					}
					holder.txtTitle.Text = mShare.FoundUsers[position - iClasses - iPersonnel - iPupils].Name;
					break;
				}
			}

			// Like the delete button, the select button carries its position and a fresh listener,
			// and the position is read when the tap happens.
			holder.btnSelected.Tag = position;
			holder.btnSelected.SetOnClickListener(new SelectButtonClickListener(mShare, this));

			return convertView;
		}

		private class DeleteButtonClickListener : Java.Lang.Object, View.IOnClickListener
		{
			private ImportToChannelAdapterShare		mShare;
			private ImportToChannelAdapter			mAdapter;

			public DeleteButtonClickListener(ImportToChannelAdapterShare share, ImportToChannelAdapter adapter)
			{
				mShare = share;
				mAdapter = adapter;
			}
			
			public void OnClick(View v)
			{
				OnBtnDeleteAction((int)v.Tag);
			}
			
			/// <summary>
			/// Turns a basket position into a section and an index using the same boundaries as
			/// GetView, then removes that entry from the share's list. The refresh that follows
			/// moves every later position up by one.
			/// </summary>
			private void OnBtnDeleteAction(int position)
			{
				int		iClasses = mShare.ClassesSelected.Count;
				int		iPersonnel = mShare.PersonnelSelected.Count;
				int		iPupils = mShare.PupilsSelected.Count;

				if (position <= iClasses - 1)
				{
					mShare.ClassesSelected.RemoveAt(position);
					mAdapter.NotifyDataSetChanged();
				}
				else if ((position > iClasses - 1) && (position <= (iClasses + iPersonnel - 1)))
				{
					mShare.PersonnelSelected.RemoveAt(position - iClasses);
					mAdapter.NotifyDataSetChanged();
				}
				else if ((position > (iClasses + iPersonnel - 1)) && (position <= (iClasses + iPersonnel + iPupils - 1)))
				{
					mShare.PupilsSelected.RemoveAt(position - iClasses - iPersonnel);
					mAdapter.NotifyDataSetChanged();
				}
				else
				{
					mShare.FoundUsers.RemoveAt(position - iClasses - iPersonnel - iPupils);
					mAdapter.NotifyDataSetChanged();
				}
			}
		};
		
		private class SelectButtonClickListener : Java.Lang.Object, View.IOnClickListener
		{
			private ImportToChannelAdapterShare		mShare;
			private ImportToChannelAdapter			mAdapter;
			
			public SelectButtonClickListener(ImportToChannelAdapterShare share, ImportToChannelAdapter adapter)
			{
				mShare = share;
				mAdapter = adapter;
			}
			
			public void OnClick(View v)
			{
				OnBtnPickForImportClickedAction((int)v.Tag);
			}
			
			/// <summary>
			/// Toggles the tapped row's entry in the share's selection: the index from Contains is
			/// removed if found, otherwise the entry is added. Only Personnel, Classes and Pupils
			/// modes change anything here.
			/// </summary>
			private void OnBtnPickForImportClickedAction(int position)
			{
				int		checkPosition = 0;

				switch(mShare.Mode)
				{
				case Activities.Channel.ImportToChannelMode.Personnel:

					BelteLor.Data.Import.Person person;
					
					if (!mShare.IsDoingSearch)
						person = mShare.Personnel[position];
					else
						person = mShare.PersonnelSearch[position];

					checkPosition = mShare.ContainsPersonnel(person);

					if (checkPosition != -1)
						mShare.RemovePersonnel(checkPosition);
					else
						mShare.AddPersonnel(person);
					break;
					
				case Activities.Channel.ImportToChannelMode.Classes:

					BelteLor.Data.Import.Class currentClass;

					if (!mShare.IsDoingSearch)
						currentClass = mShare.Classes[position];
					else
						currentClass = mShare.ClassesSearch[position];

					checkPosition = mShare.ContainsClass(currentClass);

					if (checkPosition != -1)
						mShare.RemoveClass(checkPosition);
					else
						mShare.AddClass(currentClass);
					break;

				case Activities.Channel.ImportToChannelMode.Pupils:
					
					if (!mShare.IsDoingSearch)
					{
						// Add-all row: if the current class is selected, it is removed. Otherwise
						// the class is added and any of its pupils already picked one by one are
						// dropped, so the class selection replaces them. NotifyDataSetChanged then
						// repaints the pupil toggles that were cleared.
						if (position == 0)
						{
							checkPosition = mShare.ContainsClass(mShare.CurrentClass);
						
							if (checkPosition != -1)
							{
								mShare.RemoveClass(checkPosition);
							}
							else
							{
								mShare.AddClass(mShare.CurrentClass);
								foreach(BelteLor.Data.Import.Person currentPerson in mShare.Pupils)
								{
									checkPosition = mShare.ContainsPupil(currentPerson);
									if (checkPosition != -1)
										mShare.RemovePupil(checkPosition);
								}
								
								mAdapter.NotifyDataSetChanged();
							}
						}
						else
						{
							// Picking a single pupil first drops the whole-class selection and
							// refreshes, so the add-all toggle turns off; then that pupil is
							// toggled, shifted by one for the add-all row. If the class had been
							// selected, its pupils were removed when it was added, so this tap
							// leaves only this pupil picked.
							checkPosition = mShare.ContainsClass(mShare.CurrentClass);
						
							if (checkPosition != -1)
								mShare.RemoveClass(checkPosition);

							mAdapter.NotifyDataSetChanged();

							BelteLor.Data.Import.Person pupil;

							if (!mShare.IsDoingSearch)
								pupil = mShare.Pupils[position - 1];
							else
								pupil = mShare.PupilsSearch[position - 1];

							checkPosition = mShare.ContainsPupil(pupil);
						
							if (checkPosition != -1)
								mShare.RemovePupil(checkPosition);
							else
								mShare.AddPupil(pupil);
						}
					}
					else
					{
						// In search mode there is no add-all row, so the position indexes
						// PupilsSearch directly. The whole-class selection is still dropped before
						// the pupil is toggled.
						checkPosition = mShare.ContainsClass(mShare.CurrentClass);

						if (checkPosition != -1)
							mShare.RemoveClass(checkPosition);

						BelteLor.Data.Import.Person pupil;
						
						if (!mShare.IsDoingSearch)
							pupil = mShare.Pupils[position];
						else
							pupil = mShare.PupilsSearch[position];

						checkPosition = mShare.ContainsPupil(pupil);
						
						if (checkPosition != -1)
							mShare.RemovePupil(checkPosition);
						else
							mShare.AddPupil(pupil);
					}
					break;
				}
				
				if (mAdapter.UpdateMenu != null)
					mAdapter.UpdateMenu();
			}
		};
	}
}
