/*
 * Builds a per-student attendance CSV for one entity and date range, then records the file as a
 * pending export. GenerateData runs one query with four parameters and fills a DataSet. It then
 * builds one CSV row per distinct SLI_ID, with per-day lesson columns and totals, and writes the
 * table through CsvGenerator. The static pathUrlToExportedData field is shared state: GenerateData
 * and GetExportedFiles both set it, and ReaderToExportedFile reads it to build download links.
 * GetExportedFiles must set it before the rows are mapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Data;
using ELDANOR.Data.Models.Common;
using Microsoft.Data.SqlClient;
using FenvoRo.My;
using FenvoRo.My.Resources;
using ELDANOR.Data.Models.Absence;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.IO;
using static ELDANOR.Data.Models.Common.ExportedFile;
using FenvoRo.Dallefen.Reports;
using FenvoRo.API;
using System.Net.Mail;

namespace FenvoRo.Dallefen.ExportData
{
    public class ExportDataGenerator
    {

        /// <summary>
        /// Base URL prefixed to each exported file name in ReaderToExportedFile; overwritten by
        /// every call to GenerateData or GetExportedFiles.
        /// </summary>
        public static string pathUrlToExportedData = "";
        /// <summary>
        /// Returns 0 when the query yields no rows and no file is written; otherwise it writes the
        /// CSV and returns the result of inserting its export record.
        /// </summary>
        public static int GenerateData(ExportData_InputModel model, string savePath, string _pathUrlToExportedData)
        {
            pathUrlToExportedData = _pathUrlToExportedData;

            var statementString = Resources.LærDanskExport;

            List <SqlParameter> sqlParameters = new List<SqlParameter>()
            {
                new SqlParameter("CompanyName", model.EntityName),
                new SqlParameter("categories", model.categories),
                new SqlParameter("startDate", model.FromDate),
                new SqlParameter()
                {
                    DbType = DbType.DateTime2,
                    ParameterName = "endDate",
                    Value = model.ToDate.Date.AddDays(1).AddMilliseconds(-1)
                }
            };

            DataSet recordSet = new DataSet();
            using (SqlConnection connection = SqlUtils.GetConnection())
            {
                SqlCommand command = connection.CreateCommand();
                // Timeout in seconds, raised well above the default because the export query can
                // run long.
                command.CommandTimeout = 108000;
                command.CommandText = statementString;
                command.Parameters.AddRange(sqlParameters.ToArray());
                var adapter = new SqlDataAdapter()
                {
                    SelectCommand = command,
                };
                adapter.Fill(recordSet);

            }
            if (recordSet.Tables.Count > 0 && recordSet.Tables[0].Rows.Count > 0 )
            {

                // Every column is typed as string, so numbers are written already formatted with a
                // decimal comma.
                var dtCsv = new DataTable();
                Type ddr = System.Type.GetType("System.String");
                dtCsv.Columns.Add("Hold institution", ddr);
                dtCsv.Columns.Add("Personnummer", ddr);
                dtCsv.Columns.Add("Kursistnr.", ddr);
                dtCsv.Columns.Add("Navn", ddr);
                dtCsv.Columns.Add("Kategori", ddr);
                dtCsv.Columns.Add("Kursistkoder", ddr);
                dtCsv.Columns.Add("Henviser", ddr);
                dtCsv.Columns.Add("Kontaktpersoner", ddr);
                dtCsv.Columns.Add("Hold", ddr);
                dtCsv.Columns.Add($"Aktive hold pr. {DateTime.Now.ToString("dd.MM.yy")}", ddr);
                // Adds three columns per calendar day, inclusive of both ends; a range of 3 days
                // adds 9 columns, named with the dd.MM.yy date that the row loop below uses to
                // look them up again.
                for (var startDate = model.FromDate; startDate <= model.ToDate; startDate = startDate.AddDays(1))
                {
                    dtCsv.Columns.Add($"TL - {startDate.ToString("dd.MM.yy")}", ddr);
                    dtCsv.Columns.Add($"FL - {startDate.ToString("dd.MM.yy")}", ddr);
                    dtCsv.Columns.Add($"Årsag - {startDate.ToString("dd.MM.yy")}", ddr);
                }

                dtCsv.Columns.Add("Total TL", ddr);
                dtCsv.Columns.Add("Total FL", ddr);
                dtCsv.Columns.Add("Mødt i % af de tilbudte lektioner", ddr);
                // Source rows repeat per student (one per lesson and activity), so students are
                // taken as distinct SLI_ID values and their rows are filtered out again for each
                // column group.
                foreach (int studentSliId in recordSet.Tables[0].AsEnumerable().Select(a => a.Field<int>("SLI_ID")).Distinct())
                {
                    // All distinct activity names of the student, space-separated; the next line
                    // keeps only those flagged active.
                    var activities = string.Join(" ", recordSet.Tables[0].AsEnumerable().Where(a => a.Field<int>("SLI_ID") == studentSliId).Select(a => a.Field<string>("Activity")).Distinct());
                    var active = string.Join(" ", recordSet.Tables[0].AsEnumerable().Where(a => a.Field<int>("SLI_ID") == studentSliId && a.Field<bool>("IsActivityActive")).Select(a => a.Field<string>("Activity")).Distinct());
                    // Student-level fields such as name and CPR are read from the first row found
                    // for this student.
                    var studentDtRow = recordSet.Tables[0].AsEnumerable().Where(a => a.Field<int>("SLI_ID") == studentSliId).FirstOrDefault();

                    double tlTotal = 0, flTotal = 0;
                    var _dtCsvNewRow = dtCsv.NewRow();
                    _dtCsvNewRow["Hold institution"] = studentDtRow["AfdelingsNavnInsitution"];
                    _dtCsvNewRow["Personnummer"] = AddSeperatorToCpr( Convert.ToString(studentDtRow["cpr"]));
                    _dtCsvNewRow["Kursistnr."] = studentDtRow["IDFromAdministrativeSystem"];
                    _dtCsvNewRow["Navn"] = RemoveInlineNumbers( Convert.ToString(studentDtRow["FullName"]));
                    _dtCsvNewRow["Kategori"] = studentDtRow["InternshipCategoryCode"];
                    _dtCsvNewRow["Kursistkoder"] = "";
                    _dtCsvNewRow["Henviser"] = studentDtRow["Internship_MunicipalCode"];
                    _dtCsvNewRow["Kontaktpersoner"] = studentDtRow["ContactName"];
                    _dtCsvNewRow["Hold"] = activities;
                    _dtCsvNewRow[$"Aktive hold pr. {DateTime.Now.ToString("dd.MM.yy")}"] = active;

                    // Rows match a day by exact DateTime equality between StartDate and the loop
                    // date.
                    for (var startDate = model.FromDate; startDate <= model.ToDate; startDate = startDate.AddDays(1))
                    {
                        // Minutes are divided by 45 to express time as lessons.
                        decimal divider = Convert.ToDecimal(45.0);
                        var sortedRowList = recordSet.Tables[0].AsEnumerable().Where(a => a.Field<int>("SLI_ID") == studentSliId && a.Field<DateTime>("StartDate") == startDate)
                            .Select(a => new { StartDate = a.Field<DateTime>("StartDate"), StartDateTime = a.Field<DateTime>("StartDateTime"), minutes = a.Field<int>("minutes"),
                                absminutes = a.Field<int>("absminutes") }).ToList().GroupBy(x => x.StartDateTime).Select(y => y.FirstOrDefault()).ToList();
                        if (sortedRowList.Count > 0)
                        {
                            // Example: lessons of 90 and 45 minutes give TL = 135 / 45 = 3.00, and
                            // 45 absent minutes give FL = 1.00.
                            double tl = (double)(Convert.ToDecimal( sortedRowList.Sum(x => x.minutes)) / divider);
                            double fl = (double)(Convert.ToDecimal( sortedRowList.Sum(x => x.absminutes)) / divider);
                            flTotal += fl;
                            tlTotal += tl;
                            // Two decimals, with any dot replaced by a comma, so 3.0 is written as
                            // "3,00".
                            string tlStr = string.Format("{0:0.00}", tl).Replace(".", ",");
                            string flStr = string.Format("{0:0.00}", fl).Replace(".", ",");

                            _dtCsvNewRow[$"TL - {startDate.ToString("dd.MM.yy")}"] = StringWithCommaToCSVCell(tlStr);
                            _dtCsvNewRow[$"FL - {startDate.ToString("dd.MM.yy")}"] = StringWithCommaToCSVCell(flStr);
                            // Reasons, admin notes and teacher notes are each kept only when
                            // non-empty for this student and day.
                            var resonForAbs = recordSet.Tables[0].AsEnumerable().Where(a => a.Field<int>("SLI_ID") == studentSliId && a.Field<DateTime>("StartDate") == startDate && a.Field<string>("Reason").ToString().Length > 0).Select(a => a.Field<string>("Reason")).ToList();
                            var NoteStudentForAbs = recordSet.Tables[0].AsEnumerable().Where(a => a.Field<int>("SLI_ID") == studentSliId && a.Field<DateTime>("StartDate") == startDate && a.Field<string>("AdminNote").ToString().Length > 0).Select(a => a.Field<string>("AdminNote")).ToList();
                            var NoteTeacherForAbs = recordSet.Tables[0].AsEnumerable().Where(a => a.Field<int>("SLI_ID") == studentSliId && a.Field<DateTime>("StartDate") == startDate && a.Field<string>("TeacherNote").ToString().Length > 0).Select(a => a.Field<string>("TeacherNote")).ToList();

                            // Duplicates across the three note sources collapse before joining
                            // with ", ".
                            string absNote = string.Join(", ", resonForAbs.Concat(NoteStudentForAbs).Concat(NoteTeacherForAbs).Distinct());
                            _dtCsvNewRow[$"Årsag - {startDate.ToString("dd.MM.yy")}"] = StringWithCommaToCSVCell(absNote);
                        }
                        else
                        {
                            _dtCsvNewRow[$"TL - {startDate.ToString("dd.MM.yy")}"] = "";
                            _dtCsvNewRow[$"FL - {startDate.ToString("dd.MM.yy")}"] = "";
                            _dtCsvNewRow[$"Årsag - {startDate.ToString("dd.MM.yy")}"] = "";
                        }
                    }
                    string tlTtlStr = string.Format("{0:0.00}", tlTotal).Replace(".", ",");
                    string flTtlStr = string.Format("{0:0.00}", flTotal).Replace(".", ",");
                    double attend = 0;
                    // A zero TL total would divide by zero, so attendance stays 0 in that case.
                    if (tlTotal > 0)
                    {
                        // Example: 10 offered lessons with 2 absent gives (10 - 2) / 10 * 100 =
                        // 80, written as "80,00".
                        attend = (tlTotal - flTotal) / tlTotal * 100;
                    }

                    string partOfrateStr = string.Format("{0:0.00}", attend).Replace(".", ",");
                    _dtCsvNewRow["Total FL"] = StringWithCommaToCSVCell(flTtlStr);
                    _dtCsvNewRow["Total TL"] = StringWithCommaToCSVCell(tlTtlStr);
                    _dtCsvNewRow["Mødt i % af de tilbudte lektioner"] = StringWithCommaToCSVCell(partOfrateStr);

                    dtCsv.Rows.Add(_dtCsvNewRow);

                }
                // File name example: entity "North School" exported for a range gives
                // "North_School_export_(dd_MM_yy)_(dd_MM_yy)" with the From and To dates; cells
                // are separated by semicolons.
                string fileNamePrefix = model.EntityName.Replace(" ", "_");
                CsvGenerator create_csv = new CsvGenerator();
                string filename;
                filename = create_csv.CreateCSV(dtCsv, savePath, fileNamePrefix + "_export_(" + model.FromDate.ToString("dd_MM_yy") + ")_(" + model.ToDate.ToString("dd_MM_yy") + ")", ";");
                return AddExportedFileRecord(model, filename);
            }

            return 0;
        }
        /// <summary>
        /// Sets the shared URL base first, because ReaderToExportedFile reads it while mapping each
        /// row.
        /// </summary>
        public static List<ExportedFile> GetExportedFiles(string _pathUrlToExportedData)
        {
            pathUrlToExportedData = _pathUrlToExportedData;
            return SqlUtils.ReadToModel<ExportedFile>(Resources.SelectExportedFiles, null, ReaderToExportedFile);
        }
        public static List<Institute> GetInstitutes()
        {
            // Only InstituteName is read from each row of the first result table.
            var result = new List<Institute>();
            DataSet recordSet = SqlUtils.ReadSqlDataset(Resources.GetInstitutes, null);
            foreach (DataRow row in recordSet.Tables[0].Rows)
            {
                var ins = new Institute();
                ins.InstituteName = row["InstituteName"].ToString();
                result.Add(ins);
            }
            return result;
        }
        /// <summary>
        /// Stores the written path together with the request range and a PENDING status.
        /// </summary>
        private static int AddExportedFileRecord(ExportData_InputModel model, string filePath)
        {
            var query = Resources.ExportedFiles;
            var values = new List<SqlParameter>()
            {
                new SqlParameter("EntityName", model.EntityName),
                new SqlParameter("filePath", filePath),
                new SqlParameter("FromDate", model.FromDate),
                new SqlParameter("ToDate", model.ToDate),
                new SqlParameter("Status", ExportedFileStatus.PENDING)
            };
            return SqlUtils.ExecuteSql(query, values);
        }

        /// <summary>
        /// Inserts a hyphen after the sixth character of a 10-character value ("ABCDEFGHIJ" becomes
        /// "ABCDEF-GHIJ"); other lengths pass through unchanged.
        /// </summary>
        private static object AddSeperatorToCpr(string cprBefore)
        {
            if (cprBefore.Length != 10) return cprBefore;
            return cprBefore.Substring(0, 6)+"-"+ cprBefore.Substring(6, 4);
            
        }

        private static ExportedFile ReaderToExportedFile(DataRow row)
        {
            // Keeps only the file name of the stored path; an empty path yields an empty name, so
            // the link is just the base URL.
            var filePath = row["FilePath"].ToString().Length > 0 ? Path.GetFileName(Convert.ToString(row["FilePath"])) : "";
            var fileUrl = pathUrlToExportedData + filePath;
            return new ExportedFile()
            {
                id = Convert.ToInt32(row["ID"]),
                fromDate = Convert.ToDateTime(row["FromDate"]),
                toDate = Convert.ToDateTime(row["ToDate"]),
                fileDownloadLink = Convert.ToString(fileUrl),
                entityName = Convert.ToString(row["EntityName"]),
                status = (ExportedFileStatus)Convert.ToInt32(row["Status"]),
                createdDate = Convert.ToDateTime(row["CreatedDate"])
            };
        }

        /// <summary>
        /// Deletes parenthesised digit groups, including empty "()", then trims the ends: "Name
        /// (123)" becomes "Name". Spaces inside the string are kept, so "A (1) B" becomes "A  B".
        /// </summary>
        private static object RemoveInlineNumbers(string fullName)
        {
            if (fullName == null) return null;
            string pattern = @"(\(\d*\))";
            return Regex.Replace(fullName, pattern, string.Empty).Trim();
        }
        private static string StringWithCommaToCSVCell(string str)
        {
            return str;
        }

    }
}
