namespace BelteLor.Data.Media
{
	/// <summary>
	/// Read from the "members" array of list/group, e.g. {"uid":5,"firstname":"A","lastname":"B"}.
	/// </summary>
	public class Member
	{
		public int Uid { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
	}
}
