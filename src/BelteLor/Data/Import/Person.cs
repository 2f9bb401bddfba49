namespace BelteLor.Data.Import
{
	public class Person
	{
		public string Name { get; set; }
		public string UserId { get; set; }
		public int AllowSendMail { get; set; }
		public bool Selected { get; set; }
	}
}
