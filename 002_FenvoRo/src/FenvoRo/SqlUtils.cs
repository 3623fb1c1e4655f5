using System;
using System.Collections.Generic;
using System.Data;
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

        /// <summary>Runs the SQL with the parameters; the number of rows it changed.</summary>
        public static int ExecuteSql(string sql, List<SqlParameter> parameters)
        {
            using (var connection = GetConnection())
            {
                var command = new SqlCommand(sql, connection);
                command.Parameters.AddRange(parameters.ToArray());
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>The rows the SQL reads, each made a model by the reader given.</summary>
        public static List<T> ReadToModel<T>(string sql, List<SqlParameter> parameters, Func<DataRow, T> read)
        {
            var table = new DataTable();
            using (var connection = GetConnection())
            {
                var command = new SqlCommand(sql, connection);
                command.Parameters.AddRange(parameters.ToArray());
                new SqlDataAdapter(command).Fill(table);
            }
            var models = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                models.Add(read(row));
            }
            return models;
        }
    }
}
