using System.Web.Services;

namespace FenvoRo
{
    /// <summary>The edCom integration web service: the options of its export, as the log-in page's WebserviceTest() sets them.</summary>
    public class edCom : WebService
    {
        public class Options
        {
            public bool AllDepartments;
        }
    }
}
