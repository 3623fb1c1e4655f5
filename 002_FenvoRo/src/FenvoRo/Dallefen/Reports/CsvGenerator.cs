using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace FenvoRo.Dallefen.Reports
{
    /// <summary>Writes a table as a CSV file: a header line of the column names, then one line per row.</summary>
    public class CsvGenerator
    {
        /// <summary>Writes the table to savePath/fileName.csv with the separator; the path of the file written.</summary>
        public string CreateCSV(DataTable table, string savePath, string fileName, string separator)
        {
            Directory.CreateDirectory(savePath);
            string path = Path.Combine(savePath, fileName + ".csv");
            var csv = new StringBuilder();
            csv.AppendLine(string.Join(separator, table.Columns.Cast<DataColumn>().Select(c => Cell(c.ColumnName, separator))));
            foreach (DataRow row in table.Rows)
            {
                csv.AppendLine(string.Join(separator, row.ItemArray.Select(v => Cell(System.Convert.ToString(v), separator))));
            }
            File.WriteAllText(path, csv.ToString(), new UTF8Encoding(true));
            return path;
        }

        // A value holding the separator, a quote or a line break is quoted, its quotes doubled.
        private static string Cell(string value, string separator)
        {
            if (value.Contains(separator) || value.Contains("\"") || value.Contains("\n") || value.Contains("\r"))
            {
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            }
            return value;
        }
    }
}
