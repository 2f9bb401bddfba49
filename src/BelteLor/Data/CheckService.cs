namespace BelteLor.Data
{
	public class CheckService
	{
		public bool Error { get; set; }
		public bool IsWorking { get; set; }
		public string AppiOSVersion { get; set; }
		public string AppAndroidVersion { get; set; }
	}
}
