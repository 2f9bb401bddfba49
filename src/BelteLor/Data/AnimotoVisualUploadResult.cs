namespace BelteLor.Data
{
	public class AnimotoVisualUploadResult
	{
		public UploadResult Result { get; set; }

		public class UploadResult
		{
			public string UploadUrl { get; set; }
		}
	}
}
