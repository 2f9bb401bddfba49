namespace BelteLor.Data.Import
{
	public class Add
	{
		public string UserId { get; set; }
		public bool Added { get; set; }
	}
}
