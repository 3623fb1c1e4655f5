/*
 * SOAP web service with three web methods. Each one first calls IntegrationCall.LetIn to check the
 * caller against module type 3. A refusal is returned as a result holding only the error code and
 * message. On success, the opened connection is passed to a RetrieveData_ method and disposed when
 * that method returns. Those methods build SQL over the Students table and let
 * IntegrationCall.Read fill the result lists through a callback. A non-null error text from Read
 * becomes ErrorMessage with Global_asax.SQLSelectErrorCode, and no error gives ErrCode 0.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    /// <summary>
    /// Web service for the Boss system: the students and the employees with their departments, and the users on the
    /// activities. The caller logs in as a web service user of the Boss module (WebLogins, module 3).
    /// </summary>
    [WebService(Namespace = "http://boss.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Boss : WebService
    {
        /// <summary>
        /// The module type that LetIn checks the web service user against for every method of this
        /// service.
        /// </summary>
        private const int ModuleType = 3;

        #region Public Classes

        /// <summary>Which users of the activities are listed.</summary>
        public enum UserRecordType
        {
            /// <summary>
            /// In the SQL, UserTypes_ID 1 is a student and 0 is an employee. All selects both
            /// values.
            /// </summary>
            Students = 1,
            Employees = 2,
            All = 3
        }

        /// <summary>Students asked for: all, or only those whose activity has not ended; of all departments or the ones listed.</summary>
        public class StudentRequest
        {
            /// <summary>
            /// False adds IntegrationCall.ActiveUsersOnly to the WHERE clause. Departments is
            /// passed with AllDepartments to IntegrationCall.Read.
            /// </summary>
            public bool AllUsers;
            public bool AllDepartments;
            public List<string> Departments = new List<string>();
        }

        /// <summary>Employees asked for: all, or only those whose employment has not ended; of all departments.</summary>
        public class EmployeeRequest
        {
            /// <summary>
            /// No department list: ReadUsers passes null for the departments of employees.
            /// </summary>
            public bool AllUsers;
            public bool AllDepartments;
        }

        /// <summary>Activities asked for: all, or only those that have not ended; of all departments.</summary>
        public class ActivityRequest
        {
            public bool AllDepartments;
            /// <summary>
            /// False adds IntegrationCall.ActiveUsersOnly to the activities SQL.
            /// </summary>
            public bool AllActivities;
        }

        /// <summary>A user in one of his departments.</summary>
        public class Person
        {
            /// <summary>
            /// The fields start as empty strings, so a result that is not filled still serializes
            /// with no null values.
            /// </summary>
            public string UserName = "";
            public string SSN = "";
            public string GivenName = "";
            public string SurName = "";
            public string DepartmentCode = "";
            public string DepartmentName = "";
        }

        public class StudentResult
        {
            /// <summary>
            /// 0 on success, otherwise the LetIn error code or Global_asax.SQLSelectErrorCode.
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

        public class Participant
        {
            public string UserName = "";
            /// <summary>
            /// Set from UserTypes_ID: 0 gives Employees and any other value gives Students.
            /// </summary>
            public UserRecordType UserType;
        }

        public class Activity
        {
            /// <summary>
            /// Holds the raw Aktivitet value, which also groups the rows.
            /// </summary>
            public string ActivityField = "";
            public string ActivityDisplayName = "";
            public List<Participant> Participants = new List<Participant>();
        }

        public class UsersOnActivitiesResult
        {
            public int ErrCode;
            public string ErrorMessage = "";
            public List<Activity> Activities = new List<Activity>();
        }

        #endregion

        #region Public Web Service Functions

        [WebMethod]
        public StudentResult StudentPersonalInfo(string WebServiceUser, string WebServicePassword, StudentRequest Students)
        {
            if (!IntegrationCall.LetIn(WebServiceUser, WebServicePassword, ModuleType, "Boss.StudentPersonalInfo", out SqlConnection connection, out int errCode, out string message))
                return new StudentResult { ErrCode = errCode, ErrorMessage = message };
            // The using disposes the connection that LetIn opened once the result is built, even
            // if the retrieve throws.
            using (connection)
                return RetrieveData_StudentPersonalInfo(connection, Students);
        }

        [WebMethod]
        public EmployeeResult EmployeePersonalInfo(string WebServiceUser, string WebServicePassword, EmployeeRequest Employees)
        {
            if (!IntegrationCall.LetIn(WebServiceUser, WebServicePassword, ModuleType, "Boss.EmployeePersonalInfo", out SqlConnection connection, out int errCode, out string message))
                return new EmployeeResult { ErrCode = errCode, ErrorMessage = message };
            using (connection)
                return RetrieveData_EmployeePersonalInfo(connection, Employees);
        }

        [WebMethod]
        public UsersOnActivitiesResult UsersOnActivities(string WebServiceUser, string WebServicePassword, ActivityRequest Activities, UserRecordType RecordType)
        {
            if (!IntegrationCall.LetIn(WebServiceUser, WebServicePassword, ModuleType, "Boss.UsersOnActivities", out SqlConnection connection, out int errCode, out string message))
                return new UsersOnActivitiesResult { ErrCode = errCode, ErrorMessage = message };
            using (connection)
                return RetrieveData_UsersOnActivities(connection, Activities, RecordType);
        }

        #endregion

        #region Data

        /// <summary>
        /// {usertype} and {active} are replaced in ReadUsers, and {departments} is left for
        /// IntegrationCall.Read. Because of DISTINCT and the ordering by Studienr and
        /// DepartmentCode, a user in two departments comes back as two rows, one per department.
        /// </summary>
        private const string UsersSQL = @"
Select Distinct Studienr, IsNull(CPR, '') As SSN, IsNull(Fornavne, '') As GivenName, IsNull(Efternavn, '') As SurName
, IsNull(DepartmentCode, '') As DepartmentCode, IsNull(Department, '') As DepartmentName
From Students
Where (UserTypes_ID = {usertype}) {active} {departments}
Order By Studienr, DepartmentCode
";

        public StudentResult RetrieveData_StudentPersonalInfo(SqlConnection LocalSQLDBConnection, StudentRequest Students)
        {
            var result = new StudentResult();
            // UserType 1 selects students. A null error from ReadUsers becomes "", which gives
            // ErrCode 0.
            result.ErrorMessage = ReadUsers(LocalSQLDBConnection, 1, Students.AllUsers, Students.AllDepartments, Students.Departments, result.Students) ?? "";
            result.ErrCode = result.ErrorMessage.Length == 0 ? 0 : Global_asax.SQLSelectErrorCode;
            return result;
        }

        public EmployeeResult RetrieveData_EmployeePersonalInfo(SqlConnection LocalSQLDBConnection, EmployeeRequest Employees)
        {
            var result = new EmployeeResult();
            // UserType 0 selects employees, and no department list is passed.
            result.ErrorMessage = ReadUsers(LocalSQLDBConnection, 0, Employees.AllUsers, Employees.AllDepartments, null, result.Employees) ?? "";
            result.ErrCode = result.ErrorMessage.Length == 0 ? 0 : Global_asax.SQLSelectErrorCode;
            return result;
        }

        public UsersOnActivitiesResult RetrieveData_UsersOnActivities(SqlConnection LocalSQLDBConnection, ActivityRequest Activities, UserRecordType RecordType)
        {
            var result = new UsersOnActivitiesResult();
            // The IN list is "1" for Students, "0" for Employees and "0, 1" otherwise, so
            // RecordType All gives "UserTypes_ID In (0, 1)". Rows with a null or empty Aktivitet
            // are left out.
            string sql = @"
Select Distinct Aktivitet, IsNull(ActivityDisplayName, '') As ActivityDisplayName, Studienr, UserTypes_ID
From Students
Where (IsNull(Aktivitet, '') <> '') And (UserTypes_ID In (" + (RecordType == UserRecordType.Students ? "1" : RecordType == UserRecordType.Employees ? "0" : "0, 1") + @"))
" + (Activities.AllActivities ? "" : IntegrationCall.ActiveUsersOnly) + @" {departments}
Order By Aktivitet, Studienr
";
            // Holds the group of the previous row. Rows come ordered by Aktivitet, so rows of one
            // activity are adjacent, and a new group starts only when the name changes. Without
            // that ordering, one activity could be split into several groups.
            Activity activity = null;
            // Null is passed for the department list, so only the AllDepartments flag is given to
            // Read here.
            result.ErrorMessage = IntegrationCall.Read(LocalSQLDBConnection, sql, "DepartmentCode", Activities.AllDepartments, null, reader =>
            {
                string name = Convert.ToString(reader["Aktivitet"]);
                if (activity == null || activity.ActivityField != name)
                {
                    activity = new Activity { ActivityField = name, ActivityDisplayName = Convert.ToString(reader["ActivityDisplayName"]) };
                    result.Activities.Add(activity);
                }
                activity.Participants.Add(new Participant
                {
                    UserName = Convert.ToString(reader["Studienr"]),
                    UserType = Convert.ToInt32(reader["UserTypes_ID"]) == 0 ? UserRecordType.Employees : UserRecordType.Students
                });
            }, "Boss.RetrieveData_UsersOnActivities") ?? "";
            result.ErrCode = result.ErrorMessage.Length == 0 ? 0 : Global_asax.SQLSelectErrorCode;
            return result;
        }

        /// <summary>
        /// Shared by the student and employee methods. It fills the placeholders it knows and
        /// passes the rest to IntegrationCall.Read.
        /// </summary>
        private static string ReadUsers(SqlConnection connection, int userType, bool allUsers, bool allDepartments, List<string> departments, List<Person> users)
        {
            // For example, userType 1 with allUsers true gives "(UserTypes_ID = 1)
            // {departments}", with {departments} still to be handled by Read.
            string sql = UsersSQL.Replace("{usertype}", userType.ToString()).Replace("{active}", allUsers ? "" : IntegrationCall.ActiveUsersOnly);
            return IntegrationCall.Read(connection, sql, "DepartmentCode", allDepartments, departments, reader => users.Add(new Person
            {
                UserName = Convert.ToString(reader["Studienr"]),
                SSN = Convert.ToString(reader["SSN"]),
                GivenName = Convert.ToString(reader["GivenName"]),
                SurName = Convert.ToString(reader["SurName"]),
                DepartmentCode = Convert.ToString(reader["DepartmentCode"]),
                DepartmentName = Convert.ToString(reader["DepartmentName"])
            }), "Boss.RetrieveData_" + (userType == 0 ? "Employee" : "Student") + "PersonalInfo");
        }

        #endregion
    }
}
