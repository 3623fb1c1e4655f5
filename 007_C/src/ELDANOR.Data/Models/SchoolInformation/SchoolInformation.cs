using System.Collections.Generic;

namespace ELDANOR.Data.Models.SchoolInformation
{
    /// <summary>The school's information pages the app shows (AppSchoolInformation), each with its picture's address.</summary>
    public class SchoolInformation
    {
        public List<SchoolInformationItem> Items { get; set; } = new List<SchoolInformationItem>();
    }

    public class SchoolInformationItem
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string PictureUrl { get; set; }
    }
}
