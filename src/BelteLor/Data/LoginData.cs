using System.Collections.Generic;
using BelteLor.Data.Channel;

namespace BelteLor.Data
{
	public class LoginData
	{
		public int UserId { get; set; }
		public string Email { get; set; }
		public string Username { get; set; }
		public string EmailVerified { get; set; }
		public string UniLogin { get; set; }
		public string UniInstitution { get; set; }
		public int UniLoginLevel { get; set; }
		public string Token { get; set; }
		public string TokenSecret { get; set; }
		public List<CategoryData> CategoryList { get; set; }
		public string Name { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string SkolekomName { get; set; }
		public string Function { get; set; }
		public string Birthday { get; set; }
		public string Error { get; set; }
		public List<ChannelData> ChannelList { get; set; }
	}
}
