/*
 * Looks up the open workflow task of a response and maps it to a WorkflowTask, or returns null
 * when there is none. A task is open when its CompletedOn is NULL, the same condition the reassign
 * command uses to clear tasks before inserting a new one. The reader is closed before the result
 * is returned.
 */
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Text;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Queries
{
    public class ActiveWorkflowTaskForResponseQuery : ISingleEntityQuery<WorkflowTask>
    {
        private int _responseId = 0;

        public ActiveWorkflowTaskForResponseQuery(int responseId)
        {
            _responseId = responseId;
        }

        public WorkflowTask Execute(SqlCommand command)
        {
            #region SQL
            StringBuilder sql = new StringBuilder();
            // When several open tasks exist, TOP 1 without ORDER BY leaves the choice of row to
            // the database.
            sql.Append("SELECT TOP 1 ");
            sql.Append("    wt.Id, wt.ResponseId, wt.FromUserId, wt.ToUserId, wt.Task, wt.CreatedOn, wt.CompletedOn ");
            sql.Append("FROM ");
            sql.Append("    [priraria].WorkflowTasks wt ");
            sql.Append("WHERE ");
            sql.Append("    wt.ResponseId = @responseId ");
            sql.Append("    AND wt.CompletedOn IS NULL ");
            #endregion
            command.CommandText = sql.ToString();
            command.Parameters.Add("@responseId", System.Data.SqlDbType.Int).Value = _responseId;
            SqlDataReader dataReader = command.ExecuteReader();

            // Stays null when the response has no open task, and that null is what the caller
            // receives.
            WorkflowTask workflowTask = null;
            if (dataReader.Read())
            {
                // The related Response and the two users are stubs that carry only their Id, and
                // .Value assumes those columns are filled. A NULL Task becomes an empty string
                // rather than null, because it goes through ToString.
                workflowTask = new WorkflowTask()
                {
                    Id = DBValue.ToNullableInt(dataReader["Id"]),
                    Response = new Response() { Id = DBValue.ToNullableInt(dataReader["ResponseId"]).Value },
                    FromUser = new User() { Id = DBValue.ToNullableInt(dataReader["FromUserId"]).Value },
                    ToUser = new User() { Id = DBValue.ToNullableInt(dataReader["ToUserId"]).Value },
                    Task = dataReader["Task"].ToString(),
                    CreatedOn = DBValue.ToNullableDateTime(dataReader["CreatedOn"]),
                    CompletedOn = DBValue.ToNullableDateTime(dataReader["CompletedOn"])
                };
            }
            dataReader.Close();
            
            return workflowTask;
        }
    }
}
