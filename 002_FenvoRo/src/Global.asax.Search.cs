/*
 * Runs the site's shared searches and defines the state and tables that a result list needs. Each
 * search in Search puts a fragment from Match into its SQL and hands that SQL and the typed text
 * to Read. Read opens its own connection, binds the text as @Text and maps every row into an
 * object. Person searches filter by user type and then append any access conditions to the SQL
 * unchanged. Result rows go into the table from DefineSearchDataTable and are shown through
 * SetDataView. Each page keeps its own search state as a dataBindGridCls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using FenvoRo.Searches;

namespace FenvoRo
{
    // The shared search of the site: the pages' ids, the search state a page hands its SearchResultControl,
    // the result table the result list binds to and the searches of users, activities and departments.
    public partial class Global_asax
    {
        /// <summary>
        /// Every member has an explicit number, so reordering the members leaves their integer
        /// values unchanged.
        /// </summary>
        public enum PageIDs
        {
            Search = 0,
            TakePhoto = 1,
            COP = 2,
            SMS = 3,
            PrintPage = 4,
            EnableDisable = 5,
            GuestUser = 6,
            MultipleUser = 7,
            InternetBlock = 8,
            Absence = 9,
            PaperCut = 10,
            Default = 11,
            SickEmployee = 12,
            AbsenceAdmin = 13,
            AbsenceProtocol = 14,
            AbsenceExcludeAdmin = 15,
            AbsenceCardAdmin = 16
        }

        /// <summary>The search state of one page's SearchResultControl, kept in Session["dataBindGrid" + PageID].</summary>
        [Serializable]
        public class dataBindGridCls
        {
            /// <summary>
            /// Only PageID is set here. SubPageID stays at the enum's default of 0, which is
            /// Search, until a caller changes it.
            /// </summary>
            public dataBindGridCls(PageIDs pageID)
            {
                PageID = pageID;
            }

            public PageIDs PageID { get; set; }
            /// <summary>
            /// A new instance reads as PageIDs.Search here because that member is 0.
            /// </summary>
            public PageIDs SubPageID { get; set; }
            /// <summary>
            /// The string properties start as "" rather than null, so readers can compare or
            /// concatenate them without a null check.
            /// </summary>
            public string TypeOfUser { get; set; } = "";
            public string SearchObject { get; set; } = "";
            public string SearchScope { get; set; } = "";
            public string SearchType { get; set; } = "";
            public string InitSearchType { get; set; } = "";
            public string Sort { get; set; } = "";
            /// <summary>
            /// The flags start false.
            /// </summary>
            public bool RanFunction { get; set; }
            public bool AllowShoppingCart { get; set; }
            public bool ShowNoNumbers { get; set; }
            public bool ShowActiveTimetable { get; set; }
        }

        /// <summary>The table a search result list binds to.</summary>
        public static DataTable DefineSearchDataTable(string TypeOfUser)
        {
            // The table takes the user type as its name, or "SearchResult" when TypeOfUser is null
            // or empty.
            var dt = new DataTable(string.IsNullOrEmpty(TypeOfUser) ? "SearchResult" : TypeOfUser);
            // These thirteen columns hold text, and a row may leave any of them empty.
            foreach (var name in new[] { "LOGIN", "DISPLAYNAME", "TYPE", "TypeName", "ShortDisplayName", "Style", "ActivityClick", "SelectBoxStyle", "Activity",
                                         "Text", "Path", "Description", "TerminalName" })
                dt.Columns.Add(name, typeof(string));
            // Locked and Disabled are typed bool, so they take true, false or DBNull.
            dt.Columns.Add("Locked", typeof(bool));
            dt.Columns.Add("Disabled", typeof(bool));
            // These columns are typed object, so ids, dates and block times can be stored in
            // whatever type the caller has.
            foreach (var name in new[] { "ID", "SSO", "TimeStamp", "blockID", "blockFrom", "blockTo", "StartDate", "EndDate" })
                dt.Columns.Add(name, typeof(object));
            return dt;
        }

        /// <summary>A view of the table in the given sort order; distinct leaves out rows that repeat another.</summary>
        public static DataView SetDataView(string Sort, DataTable dt, bool distinct)
        {
            // A null table gives an empty view with no table behind it rather than an exception.
            if (dt == null)
                return new DataView();
            // ToTable(true, every column) drops a row only when all of its values equal those of
            // an earlier row. It reads through DefaultView, so any filter already set on that view
            // applies as well. Without distinct the view wraps the original table itself.
            var table = distinct ? dt.DefaultView.ToTable(true, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray()) : dt;
            // A null sort becomes "", which leaves the rows in table order.
            return new DataView(table) { Sort = Sort ?? "" };
        }

        public static partial class Search
        {
            // "*" finds everything; a precise search matches the login only, else a part of the name or the start of the login.
            private static string Match(string column, string loginColumn, bool precise) =>
                precise ? $"({loginColumn} = @Text)" : $"(@Text = '*' Or {column} Like '%' + @Text + '%' Or {loginColumn} Like @Text + '%')";

            private static async Task<List<T>> Read<T>(string sql, string text, Func<SqlDataReader, T> read)
            {
                var list = new List<T>();
                using (var connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    var command = new SqlCommand(sql, connection);
                    // Null becomes "" and the text is trimmed first, so " * " still matches
                    // everything. With " ab " a loose search matches a name containing "ab" or a
                    // login starting with "ab".
                    command.Parameters.AddWithValue("@Text", (text ?? "").Trim());
                    using (var reader = await command.ExecuteReaderAsync())
                        while (await reader.ReadAsync())
                            list.Add(read(reader));
                }
                return list;
            }

            /// <summary>
            /// A NULL column comes back as "" so the model properties are never null.
            /// </summary>
            private static string Str(SqlDataReader reader, string column) => reader[column] == DBNull.Value ? "" : Convert.ToString(reader[column]);

            // access: the user's search access (UserVariables.SearchAccessGroupsSQL), a condition on the user's template
            private static Task<List<T>> GetPersons<T>(string text, UserTypes userType, int max, bool precise, string access = "") where T : Person, new() =>
                Read($@"
Select Distinct Top {max} Students.SLI_ID, Students.Studienr, SLI.GivenName, SLI.SurName, Students.FullName, Students.UserDomain
From Students
Left Join SLI On (SLI.ID = Students.SLI_ID)
Left Join ConfigurationTable On (Students.TemplateNumber = ConfigurationTable.Number)
Where (Students.UserTypes_ID = {(int)userType}) And {Match("Students.FullName", "Students.Studienr", precise)}
{access}
Order By Students.FullName, Students.Studienr", text, r => new T
                {
                    // Students.SLI_ID may be NULL, and then the property stays null rather than
                    // becoming 0.
                    SLI_ID = r["SLI_ID"] == DBNull.Value ? (int?)null : Convert.ToInt32(r["SLI_ID"]),
                    Username = Str(r, "Studienr"),
                    GivenName = Str(r, "GivenName"),
                    Surname = Str(r, "SurName"),
                    Fullname = Str(r, "FullName"),
                    UserDomain = Str(r, "UserDomain"),
                    UserType = userType
                });

            /// <summary>
            /// DisregardAccessGroups leaves out only the user's search access groups, while the COP
            /// and DisableEnable conditions from Rights are still appended. A null
            /// UserVariablesObject gives no access-group condition. At most max rows come back, 300
            /// by default.
            /// </summary>
            public static Task<List<Student>> GetStudents(UserVariables UserVariablesObject, string text, bool DisregardAccessGroups = false, bool COP = false, bool DisableEnable = false, int max = 300, bool precise = false) =>
                GetPersons<Student>(text, UserTypes.Student, max, precise, (DisregardAccessGroups ? "" : UserVariablesObject?.SearchAccessGroupsSQL ?? "") + Rights(UserVariablesObject, COP, DisableEnable));

            /// <summary>
            /// Works the same as GetStudents, but for employee rows.
            /// </summary>
            public static Task<List<Employee>> GetEmployees(UserVariables UserVariablesObject, string text, bool DisregardAccessGroups = false, bool COP = false, bool DisableEnable = false, int max = 300, bool precise = false) =>
                GetPersons<Employee>(text, UserTypes.Employee, max, precise, (DisregardAccessGroups ? "" : UserVariablesObject?.SearchAccessGroupsSQL ?? "") + Rights(UserVariablesObject, COP, DisableEnable));

            // COP, DisableEnable: only the users of the templates whose passwords the user may reset, whom he may disable and enable
            private static string Rights(UserVariables UserVariablesObject, bool COP, bool DisableEnable) =>
                (COP ? " " + UserVariablesObject?.CSP_GroupsForSQLStr : "") + (DisableEnable ? " " + UserVariablesObject?.DisableEnable_GroupsForSQLStr : "");

            /// <summary>
            /// This is a precise search on the login with Top 1 and no access condition. It returns
            /// null when no student has the login.
            /// </summary>
            public static async Task<Student> GetStudent(string login) => (await GetPersons<Student>(login, UserTypes.Student, 1, true)).FirstOrDefault();

            /// <summary>
            /// The employee counterpart of GetStudent(string): precise on the login, Top 1, no
            /// access condition, and null when none matches.
            /// </summary>
            public static async Task<Employee> GetEmployee(string login) => (await GetPersons<Employee>(login, UserTypes.Employee, 1, true)).FirstOrDefault();

            /// <summary>
            /// Activities are the distinct non-null Aktivitet values of the given user type in
            /// Students. Because Distinct covers both columns, an activity with two different short
            /// descriptions appears twice. Fullname falls back to the code when the short
            /// description is empty.
            /// </summary>
            private static Task<List<ActivityType>> GetActivityTypes(string text, UserTypes userType, bool precise) =>
                Read($@"
Select Distinct Aktivitet, Kort_betegnelse
From Students
Where (Aktivitet Is Not Null) And (UserTypes_ID = {(int)userType}) And {Match("Kort_betegnelse", "Aktivitet", precise)}
Order By Kort_betegnelse, Aktivitet", text, r => new ActivityType
                {
                    ActivityID = Str(r, "Aktivitet"),
                    Activity = Str(r, "Aktivitet"),
                    ActivityDisplayName = Str(r, "Kort_betegnelse"),
                    ShortDescription = Str(r, "Kort_betegnelse"),
                    Fullname = Str(r, "Kort_betegnelse") == "" ? Str(r, "Aktivitet") : Str(r, "Kort_betegnelse"),
                    UserTypes = { userType }
                });

            /// <summary>
            /// Searches the activities of student rows through GetActivityTypes.
            /// </summary>
            public static Task<List<ActivityType>> GetActivities(UserVariables UserVariablesObject, string text, bool AddPopupWindow = false, bool precise = false) =>
                GetActivityTypes(text, UserTypes.Student, precise);

            /// <summary>
            /// A precise match on the activity code. If the code has several short descriptions,
            /// the first by Kort_betegnelse is returned; if it has none, the result is null.
            /// </summary>
            public static async Task<ActivityType> GetActivity(string activity) => (await GetActivityTypes(activity, UserTypes.Student, true)).FirstOrDefault();

            /// <summary>
            /// Groups of multiple users are the Aktivitet values of MultipleUser rows in Students.
            /// </summary>
            public static Task<List<ActivityType>> GetMultipleUsersGroups(UserVariables UserVariablesObject, string text, bool AddPopupWindow = false, bool precise = false) =>
                GetActivityTypes(text, UserTypes.MultipleUser, precise);

            /// <summary>
            /// A precise match on the group's code. It returns the first row by short description,
            /// or null when no group has that code.
            /// </summary>
            public static async Task<ActivityType> GetMultipleUsersGroup(string activity) => (await GetActivityTypes(activity, UserTypes.MultipleUser, true)).FirstOrDefault();

            /// <summary>
            /// Timetable activities come from SkemaBrikker_Activities instead of Students, so
            /// UserTypes stays empty.
            /// </summary>
            public static Task<List<ActivityType>> GetTimetableTimetableActivities(string text, bool precise = false) =>
                Read($@"
Select Distinct Activity, ActivityShortDescription
From SkemaBrikker_Activities
Where {Match("ActivityShortDescription", "Activity", precise)}
Order By ActivityShortDescription, Activity", text, r => new ActivityType
                {
                    ActivityID = Str(r, "Activity"),
                    Activity = Str(r, "Activity"),
                    ActivityDisplayName = Str(r, "ActivityShortDescription"),
                    ShortDescription = Str(r, "ActivityShortDescription"),
                    Fullname = Str(r, "ActivityShortDescription") == "" ? Str(r, "Activity") : Str(r, "ActivityShortDescription")
                });

            /// <summary>
            /// A loose search matches the name as first name, a space and last name. A precise
            /// search compares UserName only.
            /// </summary>
            public static Task<List<Searches.GuestUser>> GetGuestUsers(UserVariables UserVariablesObject, string text, bool AddPopupWindow = false, bool precise = false) =>
                Read($@"
Select UserName, FirstName, LastName, UserDomain, MailAddress
From GuestUsers
Where {Match("(FirstName + ' ' + LastName)", "UserName", precise)}
Order By FirstName, LastName, UserName", text, r => new Searches.GuestUser
                {
                    Username = Str(r, "UserName"),
                    Givename = Str(r, "FirstName"),
                    Surname = Str(r, "LastName"),
                    Fullname = (Str(r, "FirstName") + " " + Str(r, "LastName")).Trim(),
                    UserDomain = Str(r, "UserDomain"),
                    MailAddress = Str(r, "MailAddress")
                });

            /// <summary>
            /// A loose search looks for the text in GroupName or at the start of UserName. A
            /// precise search compares UserName only.
            /// </summary>
            public static Task<List<MultipleUser>> GetMultipleUsers(UserVariables UserVariablesObject, string text, bool AddPopupWindow = false, bool precise = false) =>
                Read($@"
Select UserName, UserDomain
From MultipleUsers
Where {Match("GroupName", "UserName", precise)}
Order By UserName", text, r => new MultipleUser { Username = Str(r, "UserName"), UserDomain = Str(r, "UserDomain") });

            /// <summary>
            /// Only departments with ShowOnWeb = 1 are found, whatever the text.
            /// </summary>
            public static Task<List<SickEmployeeDepartment>> GetSickEmployeeDepartments(string text, bool precise = false) =>
                Read($@"
Select DepartmentID, Description
From Sick_Employee_Departments
Where (ShowOnWeb = 1) And {Match("Description", "DepartmentID", precise)}
Order By Description", text, r => new SickEmployeeDepartment { DepartmentID = Str(r, "DepartmentID"), Description = Str(r, "Description") });

            /// <summary>Takes a deleted multiple user out of what the search finds.</summary>
            public static async Task DeleteMultipleUser(string userName)
            {
                // Both deletes run in one batch on one connection, keyed by the same name.
                using (var connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    // The Students rows with this login are deleted whatever their user type.
                    var command = new SqlCommand("Delete From MultipleUsers Where UserName = @UserName; Delete From Students Where Studienr = @UserName", connection);
                    command.Parameters.AddWithValue("@UserName", userName ?? "");
                    await command.ExecuteNonQueryAsync();
                }
            }

            /// <summary>Takes a deleted group of multiple users out of what the search finds.</summary>
            public static async Task DeleteMultipleUsersGroup(string groupName)
            {
                // Opens a connection only for this one delete.
                using (var connection = await userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
                {
                    // Every MultipleUser row in Students with this group as its Aktivitet is
                    // removed, but the MultipleUsers table is not changed.
                    var command = new SqlCommand($"Delete From Students Where (UserTypes_ID = {(int)UserTypes.MultipleUser}) And (Aktivitet = @Group)", connection);
                    command.Parameters.AddWithValue("@Group", groupName ?? "");
                    await command.ExecuteNonQueryAsync();
                }
            }

            // A manager is an employee that a sick-employee department names as its manager.
            public static Task<List<SickEmployeeBoss>> GetSickEmployeeBosses(string text, bool precise = false) =>
                Read($@"
Select Distinct Students.Studienr, SLI.GivenName, SLI.SurName, Students.FullName, Students.UserDomain
From Students
Left Join SLI On (SLI.ID = Students.SLI_ID)
Join Sick_Employee_Departments On (Sick_Employee_Departments.Manager = Students.Studienr)
Where (Students.UserTypes_ID = {(int)UserTypes.Employee}) And {Match("Students.FullName", "Students.Studienr", precise)}
Order By Students.FullName", text, r => new SickEmployeeBoss
                {
                    Username = Str(r, "Studienr"),
                    Givename = Str(r, "GivenName"),
                    Surname = Str(r, "SurName"),
                    Fullname = Str(r, "FullName"),
                    UserDomain = Str(r, "UserDomain")
                });

            // A person by SLI id (the STIL roles pages).
            private static Task<List<T>> GetPersonsBySli<T>(int sliId, UserTypes userType) where T : Person, new() =>
                Read($@"
Select Distinct SLI_ID, Studienr, GivenName, SurName, FullName, UserDomain
From Students
Left Join SLI On (SLI.ID = Students.SLI_ID)
Where (UserTypes_ID = {(int)userType}) And SLI_ID = @Text", sliId.ToString(), r => new T
                {
                    // The WHERE clause requires SLI_ID to equal @Text, so a matched row never has
                    // a NULL here. @Text carries the number as a string, for example "42", and SQL
                    // Server compares it against the column.
                    SLI_ID = Convert.ToInt32(r["SLI_ID"]),
                    Username = Str(r, "Studienr"),
                    GivenName = Str(r, "GivenName"),
                    Surname = Str(r, "SurName"),
                    Fullname = Str(r, "FullName"),
                    UserDomain = Str(r, "UserDomain"),
                    UserType = userType
                });

            /// <summary>
            /// Without Top, several students may share the SLI id. The first row read is returned,
            /// or null when none has it.
            /// </summary>
            public static async Task<Student> GetStudent(int SLI_ID) => (await GetPersonsBySli<Student>(SLI_ID, UserTypes.Student)).FirstOrDefault();

            /// <summary>
            /// The employee counterpart of GetStudent(int): the first matching row, or null.
            /// </summary>
            public static async Task<Employee> GetEmployee(int SLI_ID) => (await GetPersonsBySli<Employee>(SLI_ID, UserTypes.Employee)).FirstOrDefault();
        }
    }
}
