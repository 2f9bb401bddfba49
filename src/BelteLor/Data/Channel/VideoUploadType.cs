namespace BelteLor.Data.Channel
{
	public enum VideoUploadType
	{
		Immediate,
		OwnerApprove
	}
}
