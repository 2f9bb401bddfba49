namespace BelteLor.Data
{
	public class CategoryData
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}
}
