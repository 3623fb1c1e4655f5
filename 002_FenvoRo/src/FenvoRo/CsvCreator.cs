using System.Data;
using System.Linq;
using System.Text;

namespace FenvoRo
{
    /// <summary>
    /// CSV text of a table: a heading line of the column names, then a line per row; fields separated by
    /// semicolons, a field holding a separator, quote or line break quoted with its quotes doubled.
    /// </summary>
    public class CsvCreator
    {
        public StringBuilder CreateCsvInMemeory(DataTable table)
        {
            var csv = new StringBuilder();
            csv.AppendLine(string.Join(";", table.Columns.Cast<DataColumn>().Select(c => Field(c.ColumnName))));
            foreach (DataRow row in table.Rows)
            {
                csv.AppendLine(string.Join(";", row.ItemArray.Select(v => Field(v?.ToString() ?? ""))));
            }
            return csv;
        }

        private static string Field(string value)
        {
            return value.IndexOfAny(new[] { ';', '"', '\r', '\n' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }
    }
}
