/*
 * Runs query objects against the SelfEvalDb database and opens a new connection for each call,
 * which is disposed when the query returns. Each method gives the query an empty command that is
 * already bound to the open connection. The query sets its own text and parameters, then executes
 * the command.
 */
using System.Collections.Generic;
using System.Configuration;
using Microsoft.Data.SqlClient;
using NHibernate;
using NHibernate.Criterion;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Queries;
using SelfEvaluation.Domain.ValueTypes;

namespace SelfEvaluation.Domain
{
    public class QueryRunner
    {
        public static T GetOne<T>(ISingleItemQuery<T> query)
        {
            using (SqlConnection sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["SelfEvalDb"].ConnectionString))
            {
                sqlConnection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(string.Empty, sqlConnection))
                {
                    // The command and connection are disposed as soon as Execute returns, so the
                    // query must finish reading its rows before it returns.
                    return query.Execute(sqlCommand);
                }
            }
        }

        public static List<T> GetList<T>(IMultipleItemQuery<T> query)
        {
            using (SqlConnection sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["SelfEvalDb"].ConnectionString))
            {
                sqlConnection.Open();
                using (SqlCommand sqlCommand = new SqlCommand(string.Empty, sqlConnection))
                {
                    return query.Execute(sqlCommand);
                }
            }
        }
    }
}
