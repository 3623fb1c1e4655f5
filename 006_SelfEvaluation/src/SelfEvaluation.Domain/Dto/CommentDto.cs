/*
 * Copies a Comment, or one of its CommentRevision records, into a flat object holding ids, the
 * author's display name, text and timestamps.
 */
using System;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Dto
{
	public class CommentDto
	{
		public int Id { get; set; }
		public int UserId { get; set; }
		public string UserDisplayName { get; set; }
		public int ResponseId { get; set; }
		public CommentStatus Status { get; set; }
		public CommentDirection Direction { get; set; }
		public string Text { get; set; }
		public bool VisibleToFacultyMember { get; set; }
		public DateTime? CreatedOn { get; set; }
		public DateTime? ModifiedOn { get; set; }
		public CommentDto()
		{
		}

		/// <summary>
		/// User and Response are dereferenced directly, so both must be loaded; Status is not set
		/// by this constructor and keeps its default value.
		/// </summary>
		public CommentDto(Comment comment)
		{
			Id = comment.Id;
			UserId = comment.User.Id;
			UserDisplayName = comment.User.DisplayName;
			ResponseId = comment.Response.Id;
			Direction = comment.Direction;
			Text = comment.Text;
			VisibleToFacultyMember = comment.VisibleToFacultyMember;
			CreatedOn = comment.CreatedOn;
			ModifiedOn = comment.ModifiedOn;
		}

		/// <summary>
		/// Id and CreatedOn come from the owning comment, while text, status, direction and
		/// visibility come from the revision, whose Timestamp becomes ModifiedOn, so the result
		/// shows the comment as it stood at that revision.
		/// </summary>
		public CommentDto(CommentRevision commentRevision)
		{
			Id = commentRevision.Comment.Id;
			UserId = commentRevision.User.Id;
			UserDisplayName = commentRevision.User.DisplayName;
			ResponseId = commentRevision.Response.Id;
			Status = commentRevision.Status;
			Direction = commentRevision.Direction;
			Text = commentRevision.Text;
			VisibleToFacultyMember = commentRevision.VisibleToFacultyMember;
			CreatedOn = commentRevision.Comment.CreatedOn;
			ModifiedOn = commentRevision.Timestamp;
		}
	}
}
