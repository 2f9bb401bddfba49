using System;

namespace BelteLor.Data.Comments
{
	public class Comment
	{
		public int CommentId { get; set; }
		public int MediaId { get; set; }
		public int UserId { get; set; }
		public int GroupId { get; set; }
		public string UserName { get; set; }
		public string CommentText { get; set; }
		public long Ticks { get; set; }
		public DateTime AddTime { get; set; }
		public bool Seen { get; set; }
	}
}
