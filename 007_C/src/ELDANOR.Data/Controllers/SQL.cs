using System.Collections.Generic;
using System.Data;
using Microsoft.Data.SqlClient;

namespace ELDANOR.Data.Controllers
{
    public static class SQL
    {
        /// <summary>A list of values as a table-valued parameter of the type dbo.UMSIntID (one column, ID), read as "Select ID From @name".</summary>
        public static SqlParameter ConvertToSQLParameter<T>(this IEnumerable<T> values, string name)
        {
            var table = new DataTable();
            table.Columns.Add("ID", typeof(T));
            foreach (var value in values)
            {
                table.Rows.Add(value);
            }
            return new SqlParameter(name, SqlDbType.Structured) { TypeName = "dbo.UMSIntID", Value = table };
        }
    }
}
