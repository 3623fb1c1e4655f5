namespace ELDANOR.Data.Models.Common
{
    /// <summary>
    /// A file of exported data, as the data layer names it; the site's attendance export imports its static members
    /// (using static) and keeps its records in the site's own ExportedFile model.
    /// </summary>
    public class ExportedFile
    {
    }
}
