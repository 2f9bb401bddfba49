namespace BelteLor.Data
{
	public class ExceptionLog
	{
		public string Message { get; set; }
	}
}
