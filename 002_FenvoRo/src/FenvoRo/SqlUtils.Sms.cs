/*
 * Reads every result table of a query without parameters into one DataSet, on the connection
 * GetConnection gives, which is disposed afterwards even when Fill throws.
 */
using System.Data;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    public static partial class SqlUtils
    {
        /// <summary>The rows of a query of the site's database.</summary>
        public static DataSet ReadSqlDataset(string sql)
        {
            var dataSet = new DataSet();
            using (SqlConnection connection = GetConnection())
            using (var adapter = new SqlDataAdapter(new SqlCommand(sql, connection)))
            {
                adapter.Fill(dataSet);
            }
            return dataSet;
        }
    }
}
