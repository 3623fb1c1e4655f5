/*
 * Serves two SOAP methods that list the people of the DocuNote departments: RetrieveStudents and
 * EmployeePersonalInfo. Each method first passes the caller through IntegrationCall.LetIn for
 * module 8. If the caller is refused, the method returns LetIn's code and message with an empty
 * list. Otherwise it reads with the connection LetIn opened and disposes it afterwards. Both reads
 * share one query, UsersSQL, which ReadUsers fills in with the user type (1 for students, 0 for
 * employees) and an optional active-only condition. IntegrationCall.Read then runs the query,
 * receiving the department column and the department options. A non-empty error text from the read
 * turns into Global_asax.SQLSelectErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    /// <summary>
    /// Web service for the Intranote (DocuNote) system: the students and employees of the DocuNote departments, that is of
    /// the templates set up with DocuNote settings and an institution (ConfigurationTable.DocuNoteSettings_ID and
    /// UNICAccountSettings_ID). The caller logs in as a web service user of the Intranote module (WebLogins, module 8).
    /// </summary>
    [WebService(Namespace = "http://intranote.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Intranote : WebService
    {
        /// <summary>
        /// Passed to LetIn by both web methods as the module the web service user must be set up
        /// for.
        /// </summary>
        private const int ModuleType = 8;

        #region Public Classes

        /// <summary>The students asked for: of all DocuNote departments or the department codes listed.</summary>
        public class DocuNote_Options
        {
            public bool AllDepartments;
            public List<string> Departments = new List<string>();
        }

        /// <summary>The employees asked for: all, or only those whose employment has not ended; of all departments or the ones listed.</summary>
        public class EmployeeRequest
        {
            /// <summary>
            /// When false, ReadUsers puts IntegrationCall.ActiveUsersOnly into the query's {active}
            /// place; when true, that place is left empty.
            /// </summary>
            public bool AllUsers;
            public bool AllDepartments;
            public List<string> Departments = new List<string>();
        }

        /// <summary>A user in one of the DocuNote departments.</summary>
        public class Person
        {
            public string UserName = "";
            public string SSN = "";
            public string GivenName = "";
            public string SurName = "";
            public string DepartmentCode = "";
            public string InstitutionNumber = "";
        }

        public class students
        {
            /// <summary>
            /// 0 on success; otherwise the refusal code from LetIn or SQLSelectErrorCode after a
            /// failed read.
            /// </summary>
            public int ErrCode;
            public string ErrorMessage = "";
            public List<Person> Students = new List<Person>();
        }

        public class EmployeeResult
        {
            public int ErrCode;
            public string ErrorMessage = "";
            public List<Person> Employees = new List<Person>();
        }

        #endregion

        #region Public Web Service Functions

        [WebMethod]
        public students RetrieveStudents(string WebServiceUser, string WebServicePassword, DocuNote_Options Options)
        {
            // On refusal the connection out value is never used, and the result carries LetIn's
            // code and message with no students.
            if (!IntegrationCall.LetIn(WebServiceUser, WebServicePassword, ModuleType, "Intranote.RetrieveStudents", out SqlConnection connection, out int errCode, out string message))
                return new students { ErrCode = errCode, ErrorMessage = message };
            // Disposes the connection LetIn opened once the read returns or throws.
            using (connection)
                return DocuNoteSettings_RecieveData(connection, Options);
        }

        [WebMethod]
        public EmployeeResult EmployeePersonalInfo(string WebServiceUser, string WebServicePassword, EmployeeRequest Employees)
        {
            if (!IntegrationCall.LetIn(WebServiceUser, WebServicePassword, ModuleType, "Intranote.EmployeePersonalInfo", out SqlConnection connection, out int errCode, out string message))
                return new EmployeeResult { ErrCode = errCode, ErrorMessage = message };
            using (connection)
                return RetrieveData_EmployeePersonalInfo(connection, Employees);
        }

        #endregion

        #region Data

        /// <summary>
        /// {usertype} and {active} are filled in by plain text replacement in ReadUsers. IsNull
        /// turns every text column into "" rather than NULL. Because Distinct covers the department
        /// and institution columns, a user found in two departments comes back as two rows, ordered
        /// by user name and then department.
        /// </summary>
        private const string UsersSQL = @"
Select Distinct Students.Studienr, IsNull(Students.CPR, '') As SSN, IsNull(Students.Fornavne, '') As GivenName, IsNull(Students.Efternavn, '') As SurName
, IsNull(DocuNoteSettings.DepartmentCode, '') As DepartmentCode, IsNull(UNICAccountSettings.InstitutionNumber, '') As InstitutionNumber
From ConfigurationTable
Join DocuNoteSettings On (ConfigurationTable.DocuNoteSettings_ID = DocuNoteSettings.ID)
Join UNICAccountSettings On (ConfigurationTable.UNICAccountSettings_ID = UNICAccountSettings.ID)
Join Students On (Students.Template = ConfigurationTable.Template)
Where (Students.UserTypes_ID = {usertype}) {active} {departments}
Order By Students.Studienr, DepartmentCode
";

        public students DocuNoteSettings_RecieveData(SqlConnection LocalSQLDBConnection, DocuNote_Options oOptions)
        {
            var result = new students();
            // allUsers is passed as true, so students are never narrowed to active users. A null
            // result from ReadUsers means no error and becomes "".
            result.ErrorMessage = ReadUsers(LocalSQLDBConnection, 1, true, oOptions.AllDepartments, oOptions.Departments, result.Students) ?? "";
            // An empty error text means success (0); any text maps to SQLSelectErrorCode.
            result.ErrCode = result.ErrorMessage.Length == 0 ? 0 : Global_asax.SQLSelectErrorCode;
            return result;
        }

        public EmployeeResult RetrieveData_EmployeePersonalInfo(SqlConnection LocalSQLDBConnection, EmployeeRequest Employees)
        {
            var result = new EmployeeResult();
            // Employees use user type 0 and honour the request's AllUsers flag.
            result.ErrorMessage = ReadUsers(LocalSQLDBConnection, 0, Employees.AllUsers, Employees.AllDepartments, Employees.Departments, result.Employees) ?? "";
            result.ErrCode = result.ErrorMessage.Length == 0 ? 0 : Global_asax.SQLSelectErrorCode;
            return result;
        }

        private static string ReadUsers(SqlConnection connection, int userType, bool allUsers, bool allDepartments, List<string> departments, List<Person> users)
        {
            // For example, userType 0 with allUsers false yields "Students.UserTypes_ID = 0"
            // followed by the ActiveUsersOnly text.
            string sql = UsersSQL.Replace("{usertype}", userType.ToString()).Replace("{active}", allUsers ? "" : IntegrationCall.ActiveUsersOnly);
            // The lambda adds one Person per row read, taking its fields from the column aliases
            // of UsersSQL. The last argument names the public method that called, chosen by
            // userType.
            return IntegrationCall.Read(connection, sql, "DocuNoteSettings.DepartmentCode", allDepartments, departments, reader => users.Add(new Person
            {
                UserName = Convert.ToString(reader["Studienr"]),
                SSN = Convert.ToString(reader["SSN"]),
                GivenName = Convert.ToString(reader["GivenName"]),
                SurName = Convert.ToString(reader["SurName"]),
                DepartmentCode = Convert.ToString(reader["DepartmentCode"]),
                InstitutionNumber = Convert.ToString(reader["InstitutionNumber"])
            }), "Intranote." + (userType == 0 ? "RetrieveData_EmployeePersonalInfo" : "DocuNoteSettings_RecieveData"));
        }

        #endregion
    }
}
