using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;

namespace ELDANOR.Data.Controllers
{
    public static class SqlHandler
    {
        /// <summary>Runs the command and returns every result set as a table (Table, Table1, ...).</summary>
        public static DataSet FillDataSet(DbCommand command)
        {
            var dataSet = new DataSet();
            using (var reader = command.ExecuteReader())
            {
                do
                {
                    var table = new DataTable(dataSet.Tables.Count == 0 ? "Table" : "Table" + dataSet.Tables.Count);
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                    }
                    var values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        table.Rows.Add(values);
                    }
                    dataSet.Tables.Add(table);
                }
                while (reader.NextResult());
            }
            return dataSet;
        }

        public static Task<DataSet> FillDataSetAsync(DbCommand command)
        {
            return Task.Run(() => FillDataSet(command));
        }

        /// <summary>Doubles single quotes so the value can stand inside a quoted SQL literal.</summary>
        public static void InjectProtect(ref string value)
        {
            if (value == null) return;
            value = value.Replace("'", "''");
        }

        /// <summary>Runs the query with its parameters and turns each row into a model.</summary>
        public static List<T> ReadToModelList<T>(this DbConnection connection, string sql, List<SqlParameter> parameters, Func<DataRow, T> toModel)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            if (parameters != null)
            {
                foreach (var parameter in parameters) command.Parameters.Add(parameter);
            }
            var list = new List<T>();
            foreach (DataRow row in FillDataSet(command).Tables[0].Rows)
            {
                list.Add(toModel(row));
            }
            return list;
        }
    

        /// <summary>Runs the query with its parameters and returns every result set.</summary>
        public static DataSet ReadSqlDataset(this DbConnection connection, string sql, List<SqlParameter> parameters)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            if (parameters != null)
            {
                foreach (var parameter in parameters) command.Parameters.Add(parameter);
            }
            return FillDataSet(command);
        }

        /// <summary>The column's text, or null when the row holds NULL there.</summary>
        public static string SafeGetString(this DataRow row, string columnName)
        {
            return row[columnName] == DBNull.Value ? null : row[columnName].ToString();
        }

        public static bool IsDBNull(DataRow row, int ordinal)
        {
            return row.IsNull(ordinal);
        }

        /// <summary>
        /// Puts a site's WHERE text (an activity type filter made for <paramref name="activityType"/>) where the query marks it
        /// with /*SqlWhere*/. The filter names the statistics tables (Absence_Stat_...); when <paramref name="statTables"/>
        /// is false the query reads the current tables, and the filter is pointed at them.
        /// </summary>
        public static string InjectSqlWhere(string sql, string sqlWhere, string activityType, bool statTables)
        {
            sqlWhere = sqlWhere ?? "";
            if (!statTables)
            {
                sqlWhere = sqlWhere.Replace("Absence_Stat_", "Absence_");
            }
            return sql.Replace("/*SqlWhere*/", " " + sqlWhere + " ");
        }
    }
}
