/*
 * Deletes a response together with the rows in five related tables that refer to it by ResponseId.
 * Execute sends all six DELETE statements as one batch that shares a single @responseId parameter,
 * and runs it on the caller's command.
 */
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Text;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Commands
{
    public class RemoveResponseWithCascadingDeleteCommand : ICommand
    {
        private int _responseId = 0;

        public RemoveResponseWithCascadingDeleteCommand(int responseId)
        {
            _responseId = responseId;
        }

        public void Execute(SqlCommand command)
        {
            #region SQL
            StringBuilder sql = new StringBuilder();
            // The rows keyed by ResponseId go first, and the Responses row, matched on its own Id
            // rather than ResponseId, goes last.
            sql.Append("DELETE FROM ");
            sql.Append("    WorkflowActions ");
            sql.Append("WHERE ");
            sql.Append("    ResponseId = @responseId ");
            sql.Append("DELETE FROM ");
            sql.Append("    WorkflowTasks ");
            sql.Append("WHERE ");
            sql.Append("    ResponseId = @responseId ");
            sql.Append("DELETE FROM ");
            sql.Append("    Assessments ");
            sql.Append("WHERE ");
            sql.Append("    ResponseId = @responseId ");
            sql.Append("DELETE FROM ");
            sql.Append("    Comments ");
            sql.Append("WHERE ");
            sql.Append("    ResponseId = @responseId ");
            sql.Append("DELETE FROM ");
            sql.Append("    Answers ");
            sql.Append("WHERE ");
            sql.Append("    ResponseId = @responseId ");
            sql.Append("DELETE FROM ");
            sql.Append("    Responses ");
            sql.Append("WHERE ");
            sql.Append("    Id = @responseId ");
            #endregion
            command.CommandText = sql.ToString();
            command.Parameters.Add("@responseId", System.Data.SqlDbType.Int).Value = _responseId;
            // An id with no matching rows deletes nothing and raises no error. The reader is only
            // a way to run the batch and is closed straight away.
            SqlDataReader dataReader = command.ExecuteReader();
            dataReader.Close();
        }
    }
}
