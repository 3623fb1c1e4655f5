using System.Collections.Generic;
using System.Web.Services;

namespace FenvoRo
{
    /// <summary>The Boss integration web service: its requests, as the log-in page's WebserviceTest() sets them.</summary>
    public class Boss : WebService
    {
        public class ActivityRequest
        {
            public bool AllDepartments;
            public bool AllActivities;
        }

        public class StudentRequest
        {
            public bool AllUsers;
            public bool AllDepartments;
            public List<string> Departments = new List<string>();
        }

        public class EmployeeRequest
        {
            public bool AllUsers;
            public bool AllDepartments;
        }
    }
}
