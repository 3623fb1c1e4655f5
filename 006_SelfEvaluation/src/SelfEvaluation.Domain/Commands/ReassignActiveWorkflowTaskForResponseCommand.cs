/*
 * Replaces any incomplete workflow tasks of a response with one new review task handed from one
 * user to another. The constructor only stores the three ids. Execute builds a two-statement SQL
 * batch, binds the ids as parameters and runs it on the caller's command, so the connection and
 * any transaction come from the caller.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Text;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Commands
{
    public class ReassignActiveWorkflowTaskForResponseCommand : ICommand
    {
        private int _responseId = 0;
        private int _fromUserId = 0;
        private int _toUserId = 0;

        public ReassignActiveWorkflowTaskForResponseCommand(int responseId, int fromUserId, int toUserId)
        {
            _responseId = responseId;
            _fromUserId = fromUserId;
            _toUserId = toUserId;
        }

        public void Execute(SqlCommand command)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("DELETE FROM ");
            sql.Append("    WorkflowTasks ");
            sql.Append("WHERE ");
            // Removes every task for the response whose CompletedOn is NULL, however many there
            // are, while completed tasks stay as history.
            sql.Append("    ResponseId = @responseId AND CompletedOn IS NULL ");
            sql.Append("INSERT INTO ");
            sql.Append("    WorkflowTasks (ResponseId, FromUserId, ToUserId, Task, CreatedOn) ");
            sql.Append("    VALUES(@responseId, @fromUserId, @toUserId, @task, @createdOn) ");
            command.CommandText = sql.ToString();
            command.Parameters.Add("@responseId", System.Data.SqlDbType.Int).Value = _responseId;
            command.Parameters.Add("@fromUserId", System.Data.SqlDbType.Int).Value = _fromUserId;
            command.Parameters.Add("@toUserId", System.Data.SqlDbType.Int).Value = _toUserId;
            // The task text is fixed to Review, and CreatedOn is the local server clock at the
            // moment of the call.
            command.Parameters.Add("@task", System.Data.SqlDbType.VarChar, 50).Value = "Review";
            command.Parameters.Add("@createdOn", System.Data.SqlDbType.DateTime).Value = DateTime.Now;
            // The batch returns no rows, so the reader exists only to run it and is closed at
            // once.
            SqlDataReader dataReader = command.ExecuteReader();
            dataReader.Close();
        }
    }
}
