/*
 * Finds every workflow task a user either sent or received, through a parameterized SELECT on a
 * caller-supplied SqlCommand, and maps each row to a WorkflowTask with Response, FromUser and
 * ToUser carrying only ids, plus its creation and completion times.
 */
using System.Data;
using Microsoft.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Queries
{
    public class WorkflowTasksReferencingUserQuery : IEntityListQuery<WorkflowTask>
    {
        private int _userId = 0;

        public WorkflowTasksReferencingUserQuery(int userId)
		{
            _userId = userId;
        }

        public List<WorkflowTask> Execute(SqlCommand command)
        {
            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append("SELECT ");
            sqlBuilder.Append("    wt.Id, wt.ResponseId, wt.FromUserId, wt.ToUserId, wt.Task, wt.CreatedOn, wt.CompletedOn ");
            sqlBuilder.Append("FROM ");
            sqlBuilder.Append("    [priraria].WorkflowTasks wt ");
            sqlBuilder.Append("WHERE ");
            // The OR matches either side, so a task whose FromUserId and ToUserId both equal the
            // user still comes back as one row; the order is unspecified.
            sqlBuilder.Append("    wt.FromUserId = @userId OR wt.ToUserId = @userId ");

            command.CommandText = sqlBuilder.ToString();
            command.Parameters.Add("@userId", SqlDbType.Int).Value = _userId;

            SqlDataReader sqlReader = command.ExecuteReader();
            List<WorkflowTask> tasks = new List<WorkflowTask>();
            while( sqlReader.Read())
            {
                WorkflowTask task = new WorkflowTask();
                // Task Id is assigned as a nullable value without .Value, unlike the response and
                // user ids below, which must convert to non-null values.
                task.Id = DBValue.ToNullableInt(sqlReader["Id"]);
                task.Response = new Response { Id = DBValue.ToNullableInt(sqlReader["ResponseId"]).Value};
                task.FromUser = new User { Id = DBValue.ToNullableInt(sqlReader["FromUserId"]).Value };
                task.ToUser = new User { Id = DBValue.ToNullableInt(sqlReader["ToUserId"]).Value };
                task.Task = sqlReader["Task"].ToString();
                task.CreatedOn = DBValue.ToNullableDateTime(sqlReader["CreatedOn"]);
                task.CompletedOn = DBValue.ToNullableDateTime(sqlReader["CompletedOn"]);
                tasks.Add(task);
            }
            // Closing the reader frees the connection for later commands.
            sqlReader.Close();
            return tasks;
        }
    }
}
