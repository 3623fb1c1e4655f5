/*
 * Lists every workflow action performed by a given user, using a parameterized SELECT on a
 * caller-supplied SqlCommand, and turns each row into a WorkflowAction whose Response and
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
    public class WorkflowActionsReferencingUserQuery : IEntityListQuery<WorkflowAction>
    {
        private int _userId = 0;

        public WorkflowActionsReferencingUserQuery(int userId)
		{
            _userId = userId;
        }

        public List<WorkflowAction> Execute(SqlCommand command)
        {
            StringBuilder sqlBuilder = new StringBuilder();

            sqlBuilder.Append("SELECT ");
            sqlBuilder.Append("    wa.Id, wa.ResponseId, wa.ActingUserId, wa.Action, wa.Timestamp ");
            sqlBuilder.Append("FROM ");
            sqlBuilder.Append("    [priraria].WorkflowActions wa ");
            sqlBuilder.Append("WHERE ");
            // Only the acting user is matched, and with no ORDER BY the row order is whatever the
            // server returns.
            sqlBuilder.Append("    wa.ActingUserId = @userId ");

            // CommandText is replaced and @userId is added to the command's parameters, so the
            // command should not already hold that parameter.
            command.CommandText = sqlBuilder.ToString();
            command.Parameters.Add("@userId", SqlDbType.Int).Value = _userId;

            SqlDataReader sqlReader = command.ExecuteReader();
            List<WorkflowAction> actions = new List<WorkflowAction>();
            while( sqlReader.Read())
            {
                WorkflowAction action = new WorkflowAction();
                // A null conversion of Id, ResponseId or ActingUserId would make .Value throw,
                // while Timestamp is kept as a nullable value.
                action.Id = DBValue.ToNullableInt(sqlReader["Id"]).Value;
                action.Response = new Response { Id = DBValue.ToNullableInt(sqlReader["ResponseId"]).Value};
                action.ActingUser = new User { Id = DBValue.ToNullableInt(sqlReader["ActingUserId"]).Value };
                action.Action = sqlReader["Action"].ToString();
                action.Timestamp = DBValue.ToNullableDateTime(sqlReader["Timestamp"]);
                actions.Add(action);
            }
            sqlReader.Close();
            return actions;
        }
    }
}
