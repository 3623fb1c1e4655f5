/*
 * One row of the absence warning log grid. DateValue is Date with its offset dropped, keeping the
 * same clock time.
 */
namespace FenvoRo.Areas.AbsenceWarningLog.Models;

public class AbsenceWarningLogEntry
{
    public string Name { get; set; }
    public string UserName { get; set; }
    public DateTimeOffset Date { get; set; }
    public DateTime DateValue => Date.DateTime;
    public string ReportType { get; set; }
    public string Instnr { get; set; }
    public string Henvisningskode { get; set; }
}
