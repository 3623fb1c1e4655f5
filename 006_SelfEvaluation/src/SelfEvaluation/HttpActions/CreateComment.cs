/*
 * Creates a comment on a response, together with its first revision, from JSON request data. It
 * loads the response and the workflow steps for that response's owner and type, then picks the
 * user the comment is attributed to. That user is the login user, or, for a Faculty Administrator,
 * one of the login user's aliases found through those steps. The comment and its revision are
 * saved in one unit of work, and the revision is returned serialized as a CommentDto.
 */
using System;
using System.Linq;
using System.Collections.Specialized;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Dto;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Queries;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.HttpActions
{
    public class CreateComment : IHttpAction
    {
        public string Execute(NameValueCollection requestParams)
        {
            var loginUser = UserSession.Current.LoginUser;
            var responseDto = JsonHelper.Deserialize<ResponseDto>(requestParams["response"]);
            var commentDto = JsonHelper.Deserialize<CommentDto>(requestParams["comment"]);

            var responseRepository = new ResponseRepository();
            var workflowStepRepository = new WorkflowStepRepository();

            Response response = responseRepository.GetById(responseDto.Id);
            var responseWorkflowSteps = workflowStepRepository.GetWorkflowStepsForResponse(response.User.Id, response.ResponseType);

            // get the secondary (AKA actual) user for whom the comment is made (will be different than the login user if the login user is a secondary user)
            User secondaryUser = null;
            // Exact, case-sensitive comparison of the user type string.
            if (loginUser.UserType == "Faculty Administrator")
            {
                // First choice: the alias assigned to the step at the response's current workflow
                // position.
                WorkflowStep responseStep = responseWorkflowSteps.FirstOrDefault(x => x.Position == response.WorkflowPosition);
                secondaryUser = responseStep == null ? null : loginUser.Aliases.FirstOrDefault(x => x.Id == responseStep.StepUser.Id);

                if (secondaryUser == null)
                {
                    // Fallback with no break: the last alias in Aliases order that has any step
                    // wins; for example, if aliases A and B both have steps, B is chosen. If no
                    // alias has a step, secondaryUser stays null.
                    foreach (User alias in loginUser.Aliases)
                    {
                        WorkflowStep workflowStep = responseWorkflowSteps.FirstOrDefault(x => x.StepUser.Id == alias.Id);

                        if (workflowStep != null)
                        {
                            secondaryUser = alias;
                        }
                    }
                }
            }
            else
            {
                // Every other user type comments as themselves.
                secondaryUser = loginUser;
            }
            
            Comment comment = null;
            CommentRevision commentRevision = null;

            using (UnitOfWork unitOfWork = UnitOfWork.Start())
            {
                CommentRepository commentRepository = new CommentRepository();
                comment = new Comment();

                comment.Response = response;
                comment.User = secondaryUser;
                comment.Status = commentDto.Status;
                comment.Direction = commentDto.Direction;
                comment.Text = commentDto.Text;
                comment.VisibleToFacultyMember = commentDto.VisibleToFacultyMember;
                comment.CreatedOn = DateTime.Now;
                // Setting ModifiedOn to CreatedOn makes a new comment read as unmodified; the
                // revision timestamp uses the same value.
                comment.ModifiedOn = comment.CreatedOn;

                // The comment is saved first and the revision then refers to it; both are written
                // only when the unit of work commits.
                commentRepository.Save(comment);

                var commentRevisionRepository = new CommentRevisionRepository();

                commentRevision = new CommentRevision();
                commentRevision.Comment = comment;
                commentRevision.Response = comment.Response;
                commentRevision.User = comment.User;
                commentRevision.Status = comment.Status;
                commentRevision.Direction = comment.Direction;
                commentRevision.Text = commentDto.Text;
                commentRevision.VisibleToFacultyMember = commentDto.VisibleToFacultyMember;
                commentRevision.Timestamp = comment.CreatedOn;

                commentRevisionRepository.Save(commentRevision);

                unitOfWork.Commit();
            }

            // The revision, not the comment, is what gets serialized in the reply.
            var json = JsonHelper.Serialize(new CommentDto(commentRevision));
            return json;
        }
    }
}
