/*
 * Fetches the workflow actions recorded for one response, newest first, with a parameterized
 * SELECT on a caller-supplied SqlCommand, and maps each row to a WorkflowAction whose Response and
 * ActingUser carry only their ids.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Domain.Queries
{
    public class WorkflowActionsForResponseQuery : IEntityListQuery<WorkflowAction>
    {
        private int _responseId = 0;

        public WorkflowActionsForResponseQuery(int responseId)
		{
            _responseId = responseId;
        }

        public List<WorkflowAction> Execute(SqlCommand command)
        {
             StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append("SELECT ");
            // wa.* returns every table column; the mapping below reads only Id, ResponseId,
            // ActingUserId, Action and Timestamp, by name.
            sqlBuilder.Append("    wa.* ");
            sqlBuilder.Append("FROM ");
            sqlBuilder.Append("    [priraria].WorkflowActions wa ");
            sqlBuilder.Append("WHERE ");
            sqlBuilder.Append("    wa.ResponseId = @responseId ");
            sqlBuilder.Append("ORDER BY ");
            // Descending Timestamp puts the most recent action at index 0 of the returned list.
            sqlBuilder.Append("    wa.Timestamp DESC ");

            command.CommandText = sqlBuilder.ToString();
            command.Parameters.Add("@responseId", SqlDbType.Int).Value = _responseId;

            SqlDataReader sqlReader = command.ExecuteReader();
            List<WorkflowAction> actions = new List<WorkflowAction>();
            while( sqlReader.Read())
            {
                WorkflowAction action = new WorkflowAction();
                // Id, ResponseId and ActingUserId go through .Value and so must convert to
                // non-null values; Timestamp stays nullable.
                action.Id = DBValue.ToNullableInt(sqlReader["Id"]).Value;
                action.Response = new Response { Id = DBValue.ToNullableInt(sqlReader["ResponseId"]).Value};
                action.ActingUser = new User { Id = DBValue.ToNullableInt(sqlReader["ActingUserId"]).Value };
                action.Action = sqlReader["Action"].ToString();
                action.Timestamp = DBValue.ToNullableDateTime(sqlReader["Timestamp"]);
                actions.Add(action);
            }
            // The reader is closed so the connection is free for the next command.
            sqlReader.Close();
            return actions;
        }
    }
}
