/*
 * Fetches the latest workflow action that a given user took on a given response. Rows are filtered
 * on both ids, sorted by Timestamp newest first, and cut to one by TOP 1. That row is mapped to a
 * WorkflowAction with stub Response and User objects, and the reader is closed before returning.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Web;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Queries
{
    public class MostRecentWorkflowActionFromUserForResponseQuery : ISingleEntityQuery<WorkflowAction>
    {
        private int _userId = 0;
        private int _responseId = 0;

        public MostRecentWorkflowActionFromUserForResponseQuery(int userId, int responseId)
        {
            _userId = userId;
            _responseId = responseId;
        }

        public WorkflowAction Execute(SqlCommand command)
        {
            #region SQL
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT TOP 1 ");
            sql.Append("    wa.* ");
            sql.Append("FROM ");
            sql.Append("    [priraria].WorkflowActions wa ");
            sql.Append("WHERE ");
            sql.Append("    wa.ActingUserId = @userId ");
            sql.Append("    AND wa.ResponseId = @responseId ");
            sql.Append("ORDER BY ");
            // For example, if the user acted on the response at 09:00 and at 14:00, the 14:00
            // action is returned. Equal timestamps leave the pick to the database.
            sql.Append("    wa.Timestamp DESC ");
            #endregion
            command.CommandText = sql.ToString();
            command.Parameters.Add("@userId", System.Data.SqlDbType.Int).Value = _userId;
            command.Parameters.Add("@responseId", System.Data.SqlDbType.Int).Value = _responseId;
            SqlDataReader dataReader = command.ExecuteReader();

            // Stays null when the user has taken no action on that response.
            WorkflowAction workflowAction = null;
            if (dataReader.Read())
            {
                workflowAction = new WorkflowAction();
                workflowAction.Id = DBValue.ToNullableInt(dataReader["Id"]).Value;
                workflowAction.Response = new Response() { Id = DBValue.ToNullableInt(dataReader["ResponseId"]).Value };
                workflowAction.ActingUser = new User() { Id = DBValue.ToNullableInt(dataReader["ActingUserId"]).Value };
                workflowAction.Action = dataReader["Action"].ToString();
                // Timestamp is kept nullable, while the three id columns are read with .Value on
                // the assumption that they hold values.
                workflowAction.Timestamp = DBValue.ToNullableDateTime(dataReader["Timestamp"]);
            }
            dataReader.Close();
            
            return workflowAction;
        }
    }
}
