using System.Collections.Generic;
using Newtonsoft.Json;

namespace BelteLor.Data.Media
{
	public class MediaFileResultByChannel
	{
		public MediaFilesResult Result { get; set; }
		public List<Member> Members { get; set; }

		public static string SerializeMembers(List<Member> members)
		{
			return JsonConvert.SerializeObject(members);
		}

		public static List<Member> DeserializeMembers(string members)
		{
			return string.IsNullOrEmpty(members) ? null : JsonConvert.DeserializeObject<List<Member>>(members);
		}
	}
}
