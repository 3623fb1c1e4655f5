using System.Web.Services;

namespace FenvoRo
{
    /// <summary>The Intranote (DocuNote) integration web service: its requests, as the log-in page's WebserviceTest() sets them.</summary>
    public class Intranote : WebService
    {
        public class DocuNote_Options
        {
            public bool AllDepartments;
        }

        public class EmployeeRequest
        {
            public bool AllUsers;
            public bool AllDepartments;
        }
    }
}
