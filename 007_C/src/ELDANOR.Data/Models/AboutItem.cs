namespace ELDANOR.Data.Models
{
    /// <summary>The about page's versions and the site's licences (one "NameLicense=value" a line).</summary>
    public class AboutItem
    {
        public string UmsVersion { get; set; }
        public string DatabaseVersion { get; set; }
        public string ServiceVersion { get; set; }
        public string Licenses { get; set; }
    }

    /// <summary>The grade list's columns and the view it opens in.</summary>
    public class GradeSettings
    {
        public System.Collections.Generic.List<string> Columns { get; set; }
        public string DefaultView { get; set; }
    }
}

namespace ELDANOR.Data.Models
{
    /// <summary>The web timetable's settings (WebSchemaSettings) as the app reads them.</summary>
    public class TimetableSettings
    {
        public string StartWorkHour { get; set; }
        public string EndWorkHour { get; set; }
        public bool SaturdayOffHour { get; set; }
        public bool SundayOffHour { get; set; }
        public string StartupView { get; set; }
        public bool ScrollToOnHour { get; set; }
        public bool ShowTimeOnBlocks { get; set; }
    }
}
