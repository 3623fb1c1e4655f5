using System.Web.Mvc;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using ELDANOR.Data.Models;

namespace FenvoRo
{
    // MVC 5 in the site: the areas (AbsenceAdmin, AbsenceWarningLog, DigitalPostLog, STILRoles, WebRights, FutureAbsence)
    // register their routes once, when the first application instance starts serving.
    public partial class Global_asax
    {
        private static readonly object mvcLock = new object();
        private static bool mvcRegistered;

        public override void Init()
        {
            base.Init();
            lock (mvcLock)
            {
                if (!mvcRegistered)
                {
                    AreaRegistration.RegisterAllAreas();
                    mvcRegistered = true;
                }
            }
        }

        /// <summary>
        /// The SLI ids of the persons the user's absence pages may show: the students (and, when asked, the employees) that the
        /// user's search access groups let the user find.
        /// </summary>
        public static async Task<List<int>> GetAllPersonsAbsence(UserVariables UserVariablesObject, bool students, bool employees = false)
        {
            var types = new List<int>();
            if (students) types.Add((int)UserTypes.Student);
            if (employees) types.Add((int)UserTypes.Employee);
            var result = new List<int>();
            if (types.Count == 0) return result;

            using (SqlConnection connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            using (var command = new SqlCommand(@"
Select Distinct Students.SLI_ID
From Students
Left Join ConfigurationTable On (Students.TemplateNumber = ConfigurationTable.Number)
Where Students.SLI_ID Is Not Null
And Students.UserTypes_ID In (" + string.Join(", ", types) + @")
" + UserVariablesObject.SearchAccessGroupsSQL, connection))
            using (SqlDataReader reader = await command.ExecuteReaderAsync())
            {
                while (reader.Read())
                {
                    result.Add(Convert.ToInt32(reader["SLI_ID"]));
                }
            }
            return result;
        }
    }
}
