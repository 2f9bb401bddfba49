namespace BelteLor.Data.Import
{
	public class Class
	{
		public string Name { get; set; }
		public Institution Institution { get; set; }
		public bool Selected { get; set; }
	}
}
