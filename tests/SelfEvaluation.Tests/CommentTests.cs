/*
 * Drives one reviewer comment on a response through four requests, each under a different login:
 * setup, creation by the division chief, an edit and a refused delete by the chief, then a check
 * and a delete by the system administrator. Only the two logins and the response id cross from one
 * request to the next. Each later request reloads the response or comment through a repository by
 * id.
 */
using System.Collections.Specialized;
using System.Linq;
using SelfEvaluation.Domain.Dto;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;
using SelfEvaluation.HttpActions;
using Xunit;

namespace SelfEvaluation.Tests
{
    public class CommentTests
    {
        [Fact]
        public void AReviewersCommentIsSavedWithARevisionEditedWhileADraftAndDeletedOnlyByTheSystemAdministrator()
        {
            // Declared outside the first using block so the later requests can run as these users
            // and find the same response.
            string chiefLogin, adminLogin;
            int responseId;
            using (var session = Site.Request())
            {
                var department = Data.Department(session);
                var owner = Data.User(session, "Faculty", department);
                var chief = Data.User(session, "Division Chief", department);
                adminLogin = Data.User(session, "System Administrator", department).Login;
                Data.Workflow(session, owner, chief);
                // Position 2 is the chief's step in the workflow built just above (owner at 1,
                // chief at 2), so the comment is made while the response waits on the chief.
                var response = Data.Response(session, Data.Evaluation(session, department), owner, 2);
                // Writes the rows so the later requests, which reload everything by id, can find
                // them.
                session.Flush();
                chiefLogin = chief.Login;
                responseId = response.Id;
            }

            CommentDto created;
            using (Site.Request(login: chiefLogin))
            {
                var response = new ResponseRepository().GetById(responseId);
                // The hand-written comment JSON uses status 1, which the assertions below read
                // back as CommentStatus.Saved. The next request finds the comment under
                // CommentDirection.Down.
                var json = new CreateComment().Execute(new NameValueCollection
                {
                    { "response", JsonHelper.Serialize(new ResponseDto(response)) },
                    { "comment", "{\"status\": 1, \"direction\": 1, \"text\": \"Please add your grants.\", \"visibleToFacultyMember\": true}" }
                });
                // Execute answers with the created comment as JSON text.
                created = Newtonsoft.Json.JsonConvert.DeserializeObject<CommentDto>(json);
                Assert.Equal("Please add your grants.", created.Text);
                Assert.Equal(CommentStatus.Saved, created.Status);
            }

            using (Site.Request(login: chiefLogin))
            {
                var comment = new CommentRepository().CommentsForResponse(responseId, CommentDirection.Down).Single();
                // The edit carries the comment's id. Later there are two revisions, so an update
                // keeps the first text as a revision instead of overwriting it.
                var edit = "{\"id\": " + comment.Id + ", \"status\": 1, \"text\": \"Please add your grants and patents.\", \"visibleToFacultyMember\": true}";
                new UpdateComment().Execute(new NameValueCollection { { "comment", edit } });
                // The chief's delete returns null. The administrator's Single() in the next
                // request shows the comment is still there.
                Assert.Null(new DeleteComment().Execute(new NameValueCollection { { "commentId", comment.Id.ToString() } }));
            }

            using (Site.Request(login: adminLogin))
            {
                var comments = new CommentRepository();
                var comment = comments.CommentsForResponse(responseId, CommentDirection.Down).Single();
                Assert.Equal("Please add your grants and patents.", comment.Text);
                // Two revisions: the text as created and the edited text.
                Assert.Equal(2, comments.CommentRevisions(comment.Id).Count);

                new DeleteComment().Execute(new NameValueCollection { { "commentId", comment.Id.ToString() } });
                // A new repository reads again after the administrator's delete.
                Assert.Empty(new CommentRepository().CommentsForResponse(responseId, CommentDirection.Down));
            }
        }
    }
}
