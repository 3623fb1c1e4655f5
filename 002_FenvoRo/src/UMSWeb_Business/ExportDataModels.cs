/*
 * Plain data classes: ExportData_InputModel holds an export request's entity, categories and date
 * range, ExportedFile describes one produced export with paths, range and status, and
 * ExportDataModels has no members.
 */
using System;

namespace FenvoRo
{
    public class ExportData_InputModel
    {
        public string categories { get; set; }
        public string EntityName { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }

    public class ExportDataModels
    {
    }

    public class ExportedFile
    {
        public DateTime createdDate { get; set; }
        public string entityName { get; set; }
        public string fileDownloadLink { get; set; }
        public string filePath { get; set; }
        public DateTime fromDate { get; set; }
        public int id { get; set; }
        public ExportedFileStatus status { get; set; }
        public DateTime toDate { get; set; }
    }
}
