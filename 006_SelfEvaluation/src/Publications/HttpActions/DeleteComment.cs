/*
 * Deletes a comment for a system administrator and returns the deleted comment as JSON. Any other
 * user type gets a null result, and nothing is removed.
 */
using System.Collections.Specialized;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Dto;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Queries;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.HttpActions
{
    public class DeleteComment : IHttpAction
    {
        public string Execute(NameValueCollection requestParams)
        {
            var loginUser = UserSession.Current.LoginUser;
            var commentId = JsonHelper.Deserialize<int>(requestParams["commentId"]);

            // This is an exact, case-sensitive string comparison on the user type.
            if (loginUser.UserType == "System Administrator")
            {
                var commentRepository = new CommentRepository();

                var comment = commentRepository.GetById(commentId);
                
                using (UnitOfWork unitOfWork = UnitOfWork.Start())
                {
                    commentRepository.Delete(comment);
                    unitOfWork.Commit();
                }

                // The JSON comes from the entity held in memory since before the delete. The
                // caller still receives the comment's last values after the delete is committed.
                return JsonHelper.Serialize(new CommentDto(comment));
            }
            else
            {
                return null;
            }
        }
    }
}
