using System.Web.Services;

// Reindex (FenvoRo/Reindex.asmx.cs), NorvoRix (UMS_Source_Code_Backup/FenvoRo/NorvoRix.asmx.cs), DataExport
// (Output/FenvoRo/Services/DataExport.asmx.cs), Bibliomatik (ELDANOR/FenvoRo/Services/Bibliomatik.asmx.cs) and
// dalleFenModemNew (FenvoRo/dalleFenModem/dalleFenModem.cs) are written in full in those files, which need the
// integration and SMS members of Global_asax and join with those pages. Until then these declarations hold only what the
// log-in page's WebserviceTest() uses; when one of those files joins the build, its declaration here goes.
namespace FenvoRo
{
    public class Reindex : WebService
    {
    }

    public class NorvoRix : WebService
    {
        public class UserRequest
        {
            public bool AllUsers;
            public string[] Usernames;
            public CustomerName Customer;
        }

        public enum CustomerName
        {
            dalleFen = 0,
            LANNEVIO = 1
        }
    }

    public class DataExport : WebService
    {
        public class UserRequest
        {
            public bool AllUsers;
            public string[] Usernames;

            public bool OnlyActiveUsers;
            public bool ShowInitialPassword;
        }

        public class ActivityRequest
        {
            public bool AllDepartments;
            public string[] DepartmentNames;

            public bool AllActivities = true;
            public string[] Activities;

            public bool OnlyActiveActivities;
            public bool OnlyActiveUsers;
        }
    }

    public class Bibliomatik : WebService
    {
    }
}
