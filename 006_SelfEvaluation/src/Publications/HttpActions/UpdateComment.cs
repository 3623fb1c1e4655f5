/*
 * Updates an existing comment from JSON request data and records a revision of the update. The
 * comment is loaded by id, and the caller must own it through one of their aliases. Then, inside a
 * single unit of work, the comment's fields are overwritten only while it is still in Saved
 * status, but a revision row is written in every case. The reply is that revision serialized back
 * as a CommentDto.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Dto;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.HttpActions
{
    public class UpdateComment : IHttpAction
    {
        public string Execute(NameValueCollection requestParams)
        {
            var loginUser = UserSession.Current.LoginUser;
            var commentDto = JsonHelper.Deserialize<CommentDto>(requestParams["comment"]);

            var commentRepository = new CommentRepository();
            var commentRevisionRepository = new CommentRevisionRepository();

            var comment = commentRepository.GetById(commentDto.Id);
            // When none of the login user's aliases owns the comment, null is returned before any
            // unit of work starts, so nothing is written.
            if (!loginUser.Aliases.Any(x => x.Id == comment.User.Id)) return null;
            CommentRevision commentRevision = new CommentRevision();

            using (UnitOfWork unitOfWork = UnitOfWork.Start())
            {
                if (comment.Status == CommentStatus.Saved) // only save changes on draft comments
                {
                    comment.Status = commentDto.Status;
                    comment.Text = commentDto.Text;
                    comment.VisibleToFacultyMember = commentDto.VisibleToFacultyMember;
                    comment.ModifiedOn = DateTime.Now;

                    commentRepository.Save(comment);
                }
                
                commentRevision.Comment = comment;
                commentRevision.Response = comment.Response;
                commentRevision.User = comment.User;
                // Status, text and visibility come from the request even when the comment was not
                // changed, so the revision can differ from the stored comment.
                commentRevision.Status = commentDto.Status;
                commentRevision.Direction = comment.Direction;
                commentRevision.Text = commentDto.Text;
                commentRevision.VisibleToFacultyMember = commentDto.VisibleToFacultyMember;
                commentRevision.Timestamp = DateTime.Now;

                commentRevisionRepository.Save(commentRevision);

                // Without this commit, disposing the unit of work rolls back both saves.
                unitOfWork.Commit();
            }

            return JsonHelper.Serialize(new CommentDto(commentRevision));
        }
    }
}
