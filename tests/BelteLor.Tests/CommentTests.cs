using System.Linq;
using BelteLor.Data;
using Xunit;

namespace BelteLor.Tests
{
	public class CommentTests : IClassFixture<Portal>
	{
		readonly DataManager mData = Portal.Data();

		[Fact]
		public void ACreatedCommentIsListedUpdatedAndDeleted()
		{
			mData.RequestLogin("lars", "lars123", false);
			Assert.True(mData.RequestCreateComment(1, "Flot billede + god stemning"));
			var comment = mData.RequestGetComments(1).Data.Single(c => c.CommentText == "Flot billede + god stemning");
			Assert.Equal("Lars Holm", comment.UserName);

			Assert.True(mData.RequestUpdateComment(1, comment.CommentId, "Rettet: flot billede"));
			Assert.Equal("Rettet: flot billede", mData.RequestGetComments(1).Data.Single(c => c.CommentId == comment.CommentId).CommentText);

			Assert.True(mData.RequestDeleteComment(1, comment.CommentId));
			Assert.DoesNotContain(mData.RequestGetComments(1).Data, c => c.CommentId == comment.CommentId);
		}

		[Fact]
		public void NewCommentsAreCountedUntilSeen()
		{
			mData.RequestLogin("mette", "mette123", false);
			mData.RequestCreateComment(3, "Tak for planen");
			mData.RequestCreateComment(5, "Se bedene");
			mData.RequestLogin("emma", "emma123", false);
			mData.RequestCreateComment(1, "Der er jeg");

			mData.RequestLogin("lars", "lars123", false);
			mData.SetComments();
			Assert.Equal(1, mData.GetNumberOfCommentsForGroup(2));
			Assert.Equal(1, mData.GetNumberOfCommentsForGroup(1));
			Assert.Equal(1, mData.GetNumberOfCommentsForMedia(3));
			int count = mData.GetNumberOfCommentsForGroup(-1);
			int planId = mData.CurrentComments.Single(c => c.MediaId == 3).CommentId;
			Assert.True(mData.GetIsCommentNew(planId));

			mData.SetCommentsToSeenForMedia(3);
			mData.SetComments();
			Assert.Equal(0, mData.GetNumberOfCommentsForMedia(3));
			Assert.False(mData.GetIsCommentNew(planId));
			Assert.Equal(count - 1, mData.GetNumberOfCommentsForGroup(-1));

			mData.SetAllCommentsToSeen(1);
			mData.SetComments();
			Assert.Equal(0, mData.GetNumberOfCommentsForGroup(1));
			mData.SetAllCommentsToSeen();
			mData.SetComments();
			Assert.Equal(0, mData.GetNumberOfCommentsForGroup(-1));
			Assert.Equal(count, mData.GetLocalCommentsForUser(true).Count);
		}
	}
}
