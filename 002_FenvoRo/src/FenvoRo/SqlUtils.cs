using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    /// <summary>Database helpers of the statistics pages and generators.</summary>
    public static class SqlUtils
    {
        /// <summary>An open connection to the site's database.</summary>
        public static SqlConnection GetConnection()
        {
            return Global_asax.userManagement.Connect2SQLServerNoErrorHandling("UMS Web");
        }

        /// <summary>The rows of the query's first result, each made into a model.</summary>
        public static List<T> ReadToModel<T>(string sql, List<SqlParameter> parameters, Func<DataRow, T> toModel)
        {
            return ReadSqlDataset(sql, parameters).Tables[0].Rows.Cast<DataRow>().Select(toModel).ToList();
        }

        /// <summary>All results of the query, one table each.</summary>
        public static DataSet ReadSqlDataset(string sql, List<SqlParameter> parameters)
        {
            using (var connection = GetConnection())
            using (var command = new SqlCommand(sql, connection))
            {
                if (parameters != null) command.Parameters.AddRange(parameters.ToArray());
                var ds = new DataSet();
                new SqlDataAdapter(command).Fill(ds);
                command.Parameters.Clear();
                return ds;
            }
        }

        /// <summary>Runs the statements; the number of rows they changed.</summary>
        public static int ExecuteSql(string sql, List<SqlParameter> parameters)
        {
            using (var connection = GetConnection())
            using (var command = new SqlCommand(sql, connection))
            {
                if (parameters != null) command.Parameters.AddRange(parameters.ToArray());
                var rows = command.ExecuteNonQuery();
                command.Parameters.Clear();
                return rows;
            }
        }
    }
}
