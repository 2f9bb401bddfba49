namespace BelteLor.Data.Import
{
	public class Institution
	{
		public string Id { get; set; }
		public string Name { get; set; }
	}
}
