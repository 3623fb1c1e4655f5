/*
 * Exposes SOAP web methods that read person, employment and activity data from a Students table
 * and return it as nested result objects. Each web method first passes the caller's credentials to
 * CheckUserAndPassword, which writes the error code and message into the result and hands back the
 * SQL connection used afterwards; a nonzero code is logged and returned at once. The data methods
 * then build query text with In-lists of numbered SqlParameters, run it with one reader, and fold
 * the rows into objects. The rows are sorted by their grouping key, and the code compares each row
 * with "Check" values remembered from the previous row. The SQL stage and the reading stage each
 * catch exceptions, log them together with the SQL text, and report different error codes before
 * the reader and connection are closed.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Services;
using ELDANOR.Common;
using ELDANOR.Data.Utilities;
using ELDANOR.Data.XmlConversionModels;
using static FenvoRo.Global_asax;

namespace FenvoRo
{
    /// <summary>
    /// SOAP service class. Each [WebMethod] returns one of the result types declared below. ErrCode
    /// is 0 on success, and the lists stay empty when the credential check or the query itself
    /// fails.
    /// </summary>
    [WebService(Namespace = "http://DataExport.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class DataExport : WebService
    {
        #region Sub Classes

        /// <summary>
        /// Chooses which person rows UsersOnActivities keeps. Students adds UserTypes_ID = 1,
        /// Employees adds UserTypes_ID = 0, and All adds no type filter.
        /// </summary>
        public enum UserRecordType
        {
            Students = 1,
            Employees = 2,
            All = 3
        }

        /// <summary>
        /// Selects people for the personal and employment methods. When AllUsers is false and
        /// Usernames is not null, only rows whose StudieNr is in Usernames are returned. In every
        /// other case all rows of the method's user type are returned.
        /// </summary>
        public class UserRequest
        {
            /// <summary>
            /// Defaults to false, so a non-null Usernames array restricts the result unless the
            /// caller sets this to true.
            /// </summary>
            public bool AllUsers;
            public string[] Usernames;

            public bool OnlyActiveUsers;
            /// <summary>
            /// When true, the personal methods call userManagement.GeneratePassword once per
            /// distinct user while reading the rows, and store the returned value in
            /// InitialPassword.
            /// </summary>
            public bool ShowInitialPassword;
        }

        /// <summary>
        /// Result of CheckLogin. ErrCode 0 with an empty message means the service credentials
        /// passed and the user login check did not throw.
        /// </summary>
        public class RequestResult
        {
            public int ErrCode = 0;
            public string ErrorMessage = "";
        }

        /// <summary>
        /// Pairs a source system name with the person's ID in that system. An entry is added
        /// whenever the AdminSystem value changes between consecutive rows of the same person.
        /// </summary>
        public class AdministrativeSystem
        {
            public string IDFromAdministrativeSystem = "";
            public string FromAdminSystem = "";
            /// <summary>
            /// Filled only by StudentPersonalInfo, from the AlternativID column. The employee
            /// method leaves it empty.
            /// </summary>
            public string AlternativID = "";
        }

        /// <summary>
        /// Built from one row's Adresse, Sted, PostNummer and City columns, each of which the
        /// queries turn into an empty string when it is NULL.
        /// </summary>
        public class Address
        {
            /// <summary>
            /// Holds the Adresse text. A change in this value between rows is what starts a new
            /// Address entry.
            /// </summary>
            public string AddressField = "";
            public string Place = "";
            public string PostalCode = "";
            public string City = "";
        }

        /// <summary>
        /// Single-value wrappers like this one let each phone number or mail address be its own
        /// object in the person's lists.
        /// </summary>
        public class PhoneNumber
        {
            public string PhoneNumberField = "";
        }

        public class MobilePhone
        {
            public string MobilePhoneField = "";
        }

        public class WorkMail
        {
            public string WorkMailField = "";
        }

        public class PrivateMail
        {
            public string PrivateMailField = "";
        }

        /// <summary>
        /// Returned by EmployeePersonalInfo. Employees holds one entry per distinct user name, in
        /// query order. If reading fails, the entries completed before the error are kept.
        /// </summary>
        public class EmployeeResult
        {
            public int ErrCode = 0;
            public string ErrorMessage = "";
            public List<Employee> Employees = new List<Employee>();
        }

        /// <summary>
        /// One employee, built from all consecutive rows that share a user name. Scalar fields come
        /// from the first such row, while the lists collect values that change from one row to the
        /// next.
        /// </summary>
        public class Employee
        {
            public List<AdministrativeSystem> AdministrativeSystem = new List<AdministrativeSystem>();
            public string UserName = "";
            public string SSN = "";
            public string GivenName = "";
            public string SurName = "";
            public string Employee_Type = "";
            public string UniLogin = "";
            /// <summary>
            /// Stays empty unless the request sets ShowInitialPassword.
            /// </summary>
            public string InitialPassword = "";

            /// <summary>
            /// Distinct Skolekode values, compared ignoring case, kept in the order first seen
            /// across all rows of the employee.
            /// </summary>
            public List<string> InstitutionNumbers = new List<string>();

            /// <summary>
            /// Each list below grows only when its value is non-empty and differs from the previous
            /// row of the same employee.
            /// </summary>
            public List<Address> Addresses = new List<Address>();
            public List<PhoneNumber> PhoneNumbers = new List<PhoneNumber>();
            public List<MobilePhone> MobilePhones = new List<MobilePhone>();
            public List<WorkMail> WorkMailAddresses = new List<WorkMail>();
        }

        /// <summary>
        /// Returned by EmployeeEmploymentInfo, with one EmployeeEmployment per distinct user name.
        /// </summary>
        public class EmployeeEmploymentResult
        {
            public int ErrCode = 0;
            public string ErrorMessage = "";
            public List<EmployeeEmployment> EmployeesEmployment = new List<EmployeeEmployment>();
        }

        /// <summary>
        /// Groups an employee's rows into three lists, each keyed on its own value: Employments by
        /// EmploymentNumber, Departments by DepartmentName, and Salaries by salary start date.
        /// </summary>
        public class EmployeeEmployment
        {
            public string UserName = "";
            public List<Employment> Employments = new List<Employment>();
            public List<Department> Departments = new List<Department>();
            public List<Salary> Salaries = new List<Salary>();
        }

        /// <summary>
        /// StartDate and EndDate come from the same StartDato and SlutDato columns that also fill
        /// the department dates in the query. A NULL in the table arrives as the 1900 fallback
        /// date.
        /// </summary>
        public class Employment
        {
            public string EmploymentNumber = "";
            /// <summary>
            /// new DateTime() is DateTime.MinValue. That value remains only if the field is never
            /// assigned.
            /// </summary>
            public DateTime StartDate = new DateTime();
            public DateTime EndDate = new DateTime();
            /// <summary>
            /// Read with Convert.ToBoolean from the PrimaryEmployment column.
            /// </summary>
            public bool PrimaryEmployment = false;
            public string Title = "";
            public string JobEmployment_Description = "";
        }

        /// <summary>
        /// In EmployeeEmploymentInfo, DepartmentCode is filled from the ActivityDisplayName column
        /// and DepartmentType from RowType, following the aliases in that query.
        /// </summary>
        public class Department
        {
            public string DepartmentCode = "";
            public string DepartmentName = "";
            public string DepartmentType = "";
            public string ActivityDepartmentName = "";
            public string ActivityDepartmentCode = "";
            public string ExtraWorkTimeCredit = "";
            public string Employee_Worktime_code = "";
            public string Employee_Worktime_description = "";
            public string Employee_Worktime_short_description = "";
        }

        /// <summary>
        /// One entry per change of SCL_STARTDATO between consecutive rows. EmploymentCode comes
        /// from Employee_Description, and Category comes from Employee_Type.
        /// </summary>
        public class Salary
        {
            public DateTime StartDate = new DateTime();
            public DateTime EndDate = new DateTime();
            public string Category = "";
            public string EmploymentCode = "";
            /// <summary>
            /// Counter and denominator are passed through as text without being parsed.
            /// </summary>
            public string Employee_Part_salary_counter = "";
            public string Employee_Part_salary_denominator = "";
        }

        /// <summary>
        /// Returned by StudentPersonalInfo. Students holds one entry per distinct user name. If
        /// reading fails, the entries completed before the error are kept.
        /// </summary>
        public class StudentResult
        {
            public int ErrCode = 0;
            public string ErrorMessage = "";
            public List<Student> Students = new List<Student>();
        }

        /// <summary>
        /// One student (UserTypes_ID 1), built from consecutive rows with the same user name.
        /// Scalar fields come from the first row, and the lists collect values that change between
        /// rows.
        /// </summary>
        public class Student
        {
            public List<AdministrativeSystem> AdministrativeSystem = new List<AdministrativeSystem>();

            public string UserName = "";
            public string SSN = "";
            public string GivenName = "";
            public string SurName = "";
            public string UniLogin = "";
            public string InitialPassword = "";

            public List<string> InstitutionNumbers = new List<string>();

            public List<Address> Addresses = new List<Address>();
            public List<PhoneNumber> PhoneNumbers = new List<PhoneNumber>();
            public List<MobilePhone> MobilePhones = new List<MobilePhone>();
            public List<PrivateMail> PrivateMailAddresses = new List<PrivateMail>();

            /// <summary>
            /// One Education per change of EducationName between consecutive rows of the student.
            /// </summary>
            public List<Education> Educations = new List<Education>();

        }

        /// <summary>
        /// Dates that are missing in the table arrive as the 1900 fallback through the query's
        /// IsNull defaults. EndDate comes from the AFGANGSDATO column.
        /// </summary>
        public class Education
        {
            public string EducationCode = "";
            public string EducationName = "";
            public DateTime EnrollmentDate = new DateTime();
            public DateTime EndDate = new DateTime();
            public DateTime Expected_EducationEndDate = new DateTime();
            public DateTime StudyStart_Education = new DateTime();
            public DateTime StudyStart_Department = new DateTime();
            public string DepartureCauseCode = "";
            public string DepartureCause_Description = "";
            public string DepartureCause_Short_Description = "";
            public string RegistrationForm_Code = "";
            public string RegistrationForm_Description = "";
            public string RegistrationForm_Short_Description = "";
            public string StudyCounselorSSN = "";
            public string StudyCounselor_Name = "";
            public string StudyCounselor_SurName = "";
            public string Internship_CounselorSSN = "";
            public string Internship_ContactName = "";
            public string Internship_ContactSurName = "";
            /// <summary>
            /// DepartmentName and DepartmentCode come from AFDELINGSNAVN and ElevAfdelingsKode of
            /// the row that starts this education.
            /// </summary>
            public string DepartmentCode = "";
            public string DepartmentName = "";
        }

        /// <summary>
        /// Filters for UsersOnActivities and ActivitiesInfo. AllActivities starts as true, so
        /// Activities is ignored unless the caller sets it to false. AllDepartments starts as
        /// false, so a non-null DepartmentNames list filters UsersOnActivities unless the caller
        /// sets it to true.
        /// </summary>
        public class ActivityRequest
        {
            public bool AllDepartments;
            /// <summary>
            /// Read only by UsersOnActivities, through CreateDepartmentCodeString, and matched
            /// against Students.AfdelingsNavn.
            /// </summary>
            public string[] DepartmentNames;

            /// <summary>
            /// Because this defaults to true, a caller who fills only Activities still receives
            /// every activity.
            /// </summary>
            public bool AllActivities = true;
            public string[] Activities;

            /// <summary>
            /// UsersOnActivities applies both an end-date test and a Table_Aktivitet membership
            /// test for this flag. ActivitiesInfo applies only the membership test.
            /// </summary>
            public bool OnlyActiveActivities;
            public bool OnlyActiveUsers;
        }

        /// <summary>
        /// Returned by UsersOnActivities: one Activity per distinct Aktivitet value, with its
        /// participants, teachers and courses.
        /// </summary>
        public class UsersOnActivitiesResult
        {
            public int ErrCode = 0;
            public string ErrorMessage = "";
            public List<Activity> Activities = new List<Activity>();
        }

        /// <summary>
        /// Returned by ActivitiesInfo. Its activities carry only header fields, so Participants,
        /// Teachers and Courses stay empty.
        /// </summary>
        public class ActivitiesResult
        {
            public int ErrCode = 0;
            public string ErrorMessage = "";
            public List<Activity> Activities = new List<Activity>();
        }

        /// <summary>
        /// RowType is set only by UsersOnActivities. There, Activity_StartDate and Activity_EndDate
        /// are widened to the earliest start and latest end over all rows of the activity.
        /// ActivitiesInfo takes both dates from the first row only.
        /// </summary>
        public class Activity
        {
            public string RowType = "";

            public string ActivityField = "";
            public string ActivityDisplayName = "";
            public string Activity_ShortDescription = "";
            public string ActivityDescription = "";
            public string ActivityDepartmentNumber = "";
            public DateTime Activity_StartDate = new DateTime();
            public DateTime Activity_EndDate = new DateTime();

            /// <summary>
            /// Each user appears at most once per activity, because a Find by UserName guards every
            /// add.
            /// </summary>
            public List<ActivityParticipants> Participants = new List<ActivityParticipants>();
            /// <summary>
            /// Teachers from both teacher sources are deduplicated by SSN. Each teacher keeps the
            /// name fields of whichever row added it first.
            /// </summary>
            public List<Teacher> Teachers = new List<Teacher>();
            public List<Course> Courses = new List<Course>();
        }

        /// <summary>
        /// Course teachers carry only their SSN. Names are kept on the activity's Teachers list.
        /// </summary>
        public class Course
        {
            public string CourseField = "";
            public string Course_Description = "";
            public string Course_ShortDescription = "";

            public List<CourseParticipants> Participants = new List<CourseParticipants>();
            public List<Teacher> Teachers = new List<Teacher>();
        }

        /// <summary>
        /// StartDate and EndDate span the earliest start and latest end seen in consecutive rows
        /// for the user, as merged in UsersOnActivities.
        /// </summary>
        public class ActivityParticipants
        {
            public string UserName = "";
            public DateTime StartDate = new DateTime();
            public DateTime EndDate = new DateTime();
        }

        /// <summary>
        /// Same date merging as ActivityParticipants, but tracked separately for each course.
        /// </summary>
        public class CourseParticipants
        {
            public string UserName = "";
            public DateTime StartDate = new DateTime();
            public DateTime EndDate = new DateTime();
        }

        public class Teacher
        {
            public string SSN = "";
            public string Initials = "";
            public string Firstname = "";
            public string LastName = "";
        }
        #endregion


        #region Public Methods

        #region Utils

        /// <summary>
        /// Checks the web service account first, then tries the given user login through
        /// AD_WEB.CheckLogin. If that call throws, ErrCode becomes the exception's HResult and
        /// ErrorMessage its message. Otherwise the result keeps ErrCode 0.
        /// </summary>
        [WebMethod]
        public RequestResult CheckLogin(string WebserviceUserName, string WebservicePassword, 
            string UserName, string Password, string Domain)
        {
            //-----------------
            // Data
            //-----------------

            RequestResult CheckLoginRet = new RequestResult();
            SqlConnection LocalSQLDBConnection = null;
            // Passed as the user type to CheckUserAndPassword. The other web methods pass the same
            // 6 as a literal.
            int WebServiceUserTypeID = 6;

            //-----------------
            // Check Credentials
            //-----------------

            CheckUserAndPassword(
                WebserviceUserName, WebservicePassword, null, null, WebServiceUserTypeID,
                out CheckLoginRet.ErrorMessage, out CheckLoginRet.ErrCode, out LocalSQLDBConnection, out int IDFromWebLogins);

            //-----------------
            // Check if Result is OK
            //-----------------

            if (CheckLoginRet.ErrCode != 0)
            {
                //-----------------
                // Log Error Message
                //-----------------

                objEventLog.WriteEntry(
                    "(" + Context.Request.Url.AbsolutePath
                    + ")(" + userManagement.GetActualAsyncMethodName()
                    + ") Error."
                    + "\r\nUsername = " + UserName
                    + "\r\nPassword = *****"
                    + "\r\nErrCode = " + CheckLoginRet.ErrCode.ToString()
                    + "\r\nErrorMessage = " + CheckLoginRet.ErrorMessage,
                    EventLogEntryType.Error);

                //-----------------
                // Return Result
                //-----------------

                return CheckLoginRet;
            }

            // Reached only after the service credentials pass, so a failed service check never
            // reaches the user login.
            try
            {
                AD_WEB.CheckLogin(UserName, Password, Domain);
            }
            catch (Exception exc)
            {
                // The caller receives the exception's own HResult rather than one of the fixed
                // error codes used by the data methods.
                CheckLoginRet.ErrCode = exc.HResult;
                CheckLoginRet.ErrorMessage = exc.Message;
            }

            // The catch above does not return, so the connection from CheckUserAndPassword is
            // closed whether or not the login check threw.
            LocalSQLDBConnection.Close();

            return CheckLoginRet;
        }

        /// <summary>
        /// Create part of SQL String for Departments
        /// </summary>
        /// <param name="AllDepartments"></param>
        /// <param name="DepartmentNames"></param>
        /// <returns></returns>
        public string CreateDepartmentCodeString(bool AllDepartments, string[] DepartmentNames)
        {
            // Returns an empty string when AllDepartments is true or DepartmentNames is null, so
            // callers can append the result unconditionally. Otherwise each name is written as a
            // quoted literal with single quotes doubled; for example, Nord's becomes 'Nord''s'.
            string DepartmentCodeString = "";
            if (!AllDepartments && DepartmentNames != null)
            {
                // The fragment starts with And, so it must follow an existing Where condition, and
                // it refers to the Students table by name.
                DepartmentCodeString += @" And (Students.AfdelingsNavn In ( " + "\r\n";
                foreach (string DepartmentName in DepartmentNames)
                {
                    DepartmentCodeString += " '" + DepartmentName.Replace("'", "''") + "', ";
                }
                //Remove last commaseperator
                DepartmentCodeString = DepartmentCodeString.Substring(0, DepartmentCodeString.Length - 2);
                // The Substring above cut the trailing ", " after the last name. For names A and B
                // the fragment reads And (Students.AfdelingsNavn In ( 'A',  'B' followed by a line
                // break and the two closing parentheses.
                DepartmentCodeString += "\r\n)) \r\n";
            }

            return DepartmentCodeString;
        }

        /// <summary>
        /// Create part of SQL String for Departments, with the names passed as parameters
        /// </summary>
        private string CreateDepartmentCodeString(bool AllDepartments, string[] DepartmentNames, List<SqlParameter> SQLParameters)
        {
            // Builds the same fragment, but turns each name into a numbered placeholder and adds
            // the value to the caller's SQLParameters list, which the caller must attach to the
            // command. The @DepartmentName prefix differs from @Activity and @UserName, so this
            // can share one list with those parameters.
            string DepartmentCodeString = "";
            if (!AllDepartments && DepartmentNames != null)
            {
                DepartmentCodeString += @" And (Students.AfdelingsNavn In ( " + "\r\n";
                int ParameterIndex = 0;
                foreach (string DepartmentName in DepartmentNames)
                {
                    // Placeholders are numbered by position, so three names give @DepartmentName0,
                    // @DepartmentName1 and @DepartmentName2.
                    DepartmentCodeString += " @DepartmentName" + ParameterIndex + ", ";
                    SQLParameters.Add(new SqlParameter("@DepartmentName" + ParameterIndex, DepartmentName));
                    ParameterIndex++;
                }
                //Remove last commaseperator
                DepartmentCodeString = DepartmentCodeString.Substring(0, DepartmentCodeString.Length - 2);
                // For names X and Y, the text " @DepartmentName0,  @DepartmentName1, " loses its
                // last two characters and is then closed with the two parentheses.
                DepartmentCodeString += "\r\n)) \r\n";
            }

            return DepartmentCodeString;
        }

        #endregion


        #region Employee methods
        /// <summary>
        /// Returns personal data for employees (UserTypes_ID 0), one Employee per distinct
        /// StudieNr. The method is async because it awaits GeneratePassword when
        /// ShowInitialPassword is set; the query and the reading are synchronous.
        /// </summary>
        [WebMethod]
        public async Task<EmployeeResult> EmployeePersonalInfo(string UserName, string Password, UserRequest Employees)
        {
            int HideInitialPassword = -1;
            SqlConnection LocalSQLDBConnection = null;
            string SQLStr = "";
            EmployeeResult EmployeePersonalInfoRet = new EmployeeResult();

            // On success this supplies the connection every later step uses. The credential
            // outcome is written straight into the result's ErrCode and ErrorMessage.
            CheckUserAndPassword(UserName, Password, null, null, 6, //webbruger
                out EmployeePersonalInfoRet.ErrorMessage, out EmployeePersonalInfoRet.ErrCode, out LocalSQLDBConnection, out HideInitialPassword);

            // The error is logged with the caller's user name, while the password is written only
            // as asterisks.
            if (EmployeePersonalInfoRet.ErrCode != 0)
            {
                //-----------------
                // Log Error Message
                //-----------------

                objEventLog.WriteEntry(
                    "(" + Context.Request.Url.AbsolutePath
                    + ")(" + userManagement.GetActualAsyncMethodName()
                    + ") Error."
                    + "\r\nUsername = " + UserName
                    + "\r\nPassword = *****"
                    + "\r\nErrCode = " + EmployeePersonalInfoRet.ErrCode.ToString()
                    + "\r\nErrorMessage = " + EmployeePersonalInfoRet.ErrorMessage,
                    EventLogEntryType.Error);

                //-----------------
                // Return Result
                //-----------------

                return EmployeePersonalInfoRet;
            }

            // Declared outside the try so that the reading stage below can use the reader the
            // first try opened.
            SqlDataReader myReader;

            //-----------------
            // Execute SQL
            //-----------------

            try
            {
                // Collects one SqlParameter per requested user name. The names appear in the query
                // text only as placeholders.
                List<SqlParameter> SQLParameters = new List<SqlParameter>();

                // Distinct drops exact duplicate rows. IsNull turns NULL columns into empty
                // strings so that the reading code can test them with IsNullOrEmpty; columns
                // without IsNull arrive as DBNull, which Convert.ToString also turns into an empty
                // string.
                SQLStr = @"
Select Distinct 
AdminSystem, IDFromAdministrativeSystem, StudieNr As UserName 
, CPR As SSN, IsNull(ForNavne, '') As GivenName, IsNull(Efternavn, '') As LastName 
, IsNull(MobilePhone, '') As MobilePhone, IsNull(PhoneNumber, '') As PhoneNumber 
, IsNull(Adresse, '') As Address, IsNull(Sted, '') As Place, IsNull(PostNummer, '') As PostalCode, IsNull(City, '') As City 
, IsNull(WorkMail, '') As WorkMail, IsNull(Employee_Type, '') As Employee_Type
, IsNull(UniLogin, '') As UniLogin
, IsNull(Skolekode, '') As Skolekode
From Students 
Where 
(UserTypes_ID = 0)
";
                // A null Usernames array means no name filter, even when AllUsers is false.
                if (!Employees.AllUsers && Employees.Usernames != null)
                {
                    SQLStr += @" And (StudieNr In (
";
                    int ParameterIndex = 0;
                    foreach (string Username in Employees.Usernames)
                    {
                        // Placeholders are numbered by position, so three names give @UserName0,
                        // @UserName1 and @UserName2.
                        SQLStr += " @UserName" + ParameterIndex + ", ";
                        SQLParameters.Add(new SqlParameter("@UserName" + ParameterIndex, Username));
                        ParameterIndex++;
                    }
                    //Remove last commaseperator
                    SQLStr = SQLStr.Substring(0, SQLStr.Length - 2);
                    // Closes the In list after the trailing ", " was cut. With two names the list
                    // ends as In ( @UserName0,  @UserName1 )).
                    SQLStr += @"
)) 
";
                }

                // The sort is required because the reader groups rows into employees only by
                // comparing each row with the previous one. Unsorted rows would split one person
                // into several entries.
                SQLStr += @" Order By UserName 
";

                SqlCommand myCommand = new SqlCommand(SQLStr, LocalSQLDBConnection);
                // Uses the shared timeout from userManagement instead of SqlCommand's 30-second
                // default.
                myCommand.CommandTimeout = userManagement.CommandTimeOut;
                myCommand.Parameters.AddRange(SQLParameters.ToArray());

                // The reader stays open through the reading stage below and is closed at the end
                // of the method.
                myReader = myCommand.ExecuteReader();

            }
            catch (Exception exc)
            {
                //-----------------
                // Log Error Message
                //-----------------

                objEventLog.WriteEntry(
                    "(" + Context.Request.Url.AbsolutePath
                    + ")(" + userManagement.GetActualAsyncMethodName()
                    + ") SQL Error.\r\n" +
                    exc.Message + "\r\n" + SQLStr,
                    EventLogEntryType.Error);

                // The connection is closed here because this path returns early and skips the
                // closing lines at the end of the method.
                LocalSQLDBConnection.Close();

                //-----------------
                // Set Error Codes
                //-----------------

                EmployeePersonalInfoRet.ErrCode = SQLSelectErrorCode;
                EmployeePersonalInfoRet.ErrorMessage = exc.Message;
                return EmployeePersonalInfoRet;
            }

            //-----------------
            // Read Data and Fill in Classes
            //-----------------

            try
            {
                // Each ...Check variable remembers one value from the previous row. A list entry
                // is added only when the current value differs from that remembered value.
                string NewUserName = "";
                string UserNameCheck = "";
                string FromAdminSystem = "";
                string FromAdminSystemCheck = "";
                string Address = "";
                string AddressCheck = "";
                string WorkMail = "";
                string WorkMailCheck = "";
                string PhoneNumber = "";
                string PhoneNumberCheck = "";
                string MobilePhone = "";
                string MobilePhoneCheck = "";
                // Holds the employee being assembled. It is added to the result when the next user
                // name starts, or after the last row.
                Employee NewEmployee = null;

                while (myReader.Read())
                {
                    NewUserName = "";
                    FromAdminSystem = "";
                    Address = "";
                    WorkMail = "";
                    PhoneNumber = "";
                    MobilePhone = "";

                    NewUserName = Convert.ToString(myReader["UserName"]);
                    FromAdminSystem = Convert.ToString(myReader["AdminSystem"]);
                    Address = Convert.ToString(myReader["Address"]);
                    WorkMail = Convert.ToString(myReader["WorkMail"]);
                    PhoneNumber = Convert.ToString(myReader["PhoneNumber"]);
                    MobilePhone = Convert.ToString(myReader["MobilePhone"]);

                    // A different user name closes the current employee. For rows u1, u1, u2, the
                    // employee u1 is created at the first row and added to the result when u2
                    // arrives; u2 is added after the loop.
                    if (NewUserName != UserNameCheck)
                    {
                        // Skipped on the first row, when no employee has been started yet.
                        if (!String.IsNullOrEmpty(UserNameCheck))
                        {
                            EmployeePersonalInfoRet.Employees.Add(NewEmployee);
                        }

                        NewEmployee = new Employee();
                        NewEmployee.UserName = NewUserName;
                        // Scalar fields come from the first row of the user. Differing values on
                        // later rows of the same user are not read.
                        NewEmployee.SSN = Convert.ToString(myReader["SSN"]);
                        NewEmployee.GivenName = Convert.ToString(myReader["GivenName"]);
                        NewEmployee.SurName = Convert.ToString(myReader["LastName"]);
                        NewEmployee.Employee_Type = Convert.ToString(myReader["Employee_Type"]);
                        NewEmployee.UniLogin = Convert.ToString(myReader["UniLogin"]);

                        if (Employees.ShowInitialPassword)
                        {
                            // Requests one password for this user. This runs once per distinct
                            // user, and only when ShowInitialPassword is set.
                            var pass = await userManagement.GeneratePassword(new List<string> { NewUserName },false, LocalSQLDBConnection);
                            // The first entry's Value is used as the password for the single
                            // requested name.
                            NewEmployee.InitialPassword = pass.First().Value;
                        }

                        // Every Check value is reset, so the first row of each user always adds
                        // its non-empty values, even if they equal the previous user's values.
                        UserNameCheck = NewUserName;
                        FromAdminSystemCheck = "";
                        AddressCheck = "";
                        WorkMailCheck = "";
                        PhoneNumberCheck = "";
                        MobilePhoneCheck = "";
                    }

                    // Skolekode is read from every row, not only the first, so a user spread over
                    // several schools lists each code once.
                    string InstitutionNumber = Convert.ToString(myReader["Skolekode"]);
                    if (!string.IsNullOrWhiteSpace(InstitutionNumber))
                    {
                        // The duplicate test ignores case. FirstOrDefault returns null when no
                        // equal code is stored, and that null triggers the add.
                        string number = NewEmployee.InstitutionNumbers.FirstOrDefault(x => x.Equals(myReader["Skolekode"].ToString(), StringComparison.OrdinalIgnoreCase));
                        if (number == null)
                        {
                            NewEmployee.InstitutionNumbers.Add(Convert.ToString(myReader["Skolekode"]));
                        }
                    }

                    // Adds an AdministrativeSystem entry only for a non-empty AdminSystem that
                    // differs from the previous row's value. Only the previous row is compared, so
                    // the sequence A, A, B, A gives the entries A, B, A.
                    if (FromAdminSystem != FromAdminSystemCheck & !String.IsNullOrEmpty(FromAdminSystem))
                    {
                        AdministrativeSystem NewAdministrativeSystem = new AdministrativeSystem();
                        NewAdministrativeSystem.FromAdminSystem = Convert.ToString(myReader["AdminSystem"]);
                        NewAdministrativeSystem.IDFromAdministrativeSystem = Convert.ToString(myReader["IDFromAdministrativeSystem"]);
                        NewEmployee.AdministrativeSystem.Add(NewAdministrativeSystem);

                        FromAdminSystemCheck = FromAdminSystem;
                    }

                    // Address entries follow the same previous-row rule, keyed on the Adresse
                    // text. Place, PostalCode and City come from the row that starts the entry.
                    if (Address != AddressCheck & !String.IsNullOrEmpty(Address))
                    {
                        Address NewAddress = new Address();
                        NewAddress.AddressField = Convert.ToString(myReader["Address"]);
                        NewAddress.Place = Convert.ToString(myReader["Place"]);
                        NewAddress.PostalCode = Convert.ToString(myReader["PostalCode"]);
                        NewAddress.City = Convert.ToString(myReader["City"]);
                        NewEmployee.Addresses.Add(NewAddress);

                        AddressCheck = Address;
                    }

                    // Work mail follows the same previous-row rule: an empty value, or one equal
                    // to the previous row's, adds nothing.
                    if (WorkMail != WorkMailCheck & !String.IsNullOrEmpty(WorkMail))
                    {
                        WorkMail NewWorkMail = new WorkMail();
                        NewWorkMail.WorkMailField = Convert.ToString(myReader["WorkMail"]);
                        NewEmployee.WorkMailAddresses.Add(NewWorkMail);

                        WorkMailCheck = WorkMail;
                    }

                    // Phone numbers use the same rule, compared independently of the other lists.
                    if (PhoneNumber != PhoneNumberCheck & !String.IsNullOrEmpty(PhoneNumber))
                    {
                        PhoneNumber NewPhoneNumber = new PhoneNumber();
                        NewPhoneNumber.PhoneNumberField = Convert.ToString(myReader["PhoneNumber"]);
                        NewEmployee.PhoneNumbers.Add(NewPhoneNumber);

                        PhoneNumberCheck = PhoneNumber;
                    }

                    // Mobile numbers use the same rule, so a number repeated on non-adjacent rows
                    // can appear twice.
                    if (MobilePhone != MobilePhoneCheck & !String.IsNullOrEmpty(MobilePhone))
                    {
                        MobilePhone NewMobilePhone = new MobilePhone();
                        NewMobilePhone.MobilePhoneField = Convert.ToString(myReader["MobilePhone"]);
                        NewEmployee.MobilePhones.Add(NewMobilePhone);

                        MobilePhoneCheck = MobilePhone;
                    }
                }

                // Adds the last employee, which no following row could close. With no rows at all,
                // UserNameCheck is still empty and nothing is added.
                if (!String.IsNullOrEmpty(UserNameCheck))
                {
                    EmployeePersonalInfoRet.Employees.Add(NewEmployee);
                }
            }
            catch (Exception exc)
            {
                // A failure while reading keeps the employees already added to the result and
                // reports ReadSQLResultErrorCode. The employee being assembled at that point is
                // dropped.
                objEventLog.WriteEntry("(" + Context.Request.Url.AbsolutePath + ")(" + userManagement.GetActualAsyncMethodName() + ").\r\n" + exc.Message + "\r\n" + SQLStr, System.Diagnostics.EventLogEntryType.Error);
                EmployeePersonalInfoRet.ErrCode = ReadSQLResultErrorCode;
                EmployeePersonalInfoRet.ErrorMessage = exc.Message;
            }

            // Reached both on success and after a read error, since the catch above does not
            // return.
            myReader.Close();
            LocalSQLDBConnection.Close();

            return EmployeePersonalInfoRet;
        }

        /// <summary>
        /// Returns employment, department and salary data for employees (UserTypes_ID 0), grouped
        /// per user. Request filtering and sorting work as in EmployeePersonalInfo, and each of the
        /// three lists is grouped by its own previous-row key.
        /// </summary>
        [WebMethod]
        public EmployeeEmploymentResult EmployeeEmploymentInfo(string UserName, string Password, UserRequest Employees)
        {
            SqlConnection LocalSQLDBConnection = null;
            string SQLStr = "";
            EmployeeEmploymentResult EmployeeEmploymentInfoRet = new EmployeeEmploymentResult();

            // Same credential check as the other methods. A nonzero ErrCode returns before any
            // query runs.
            CheckUserAndPassword(UserName, Password, null, null, 6, //webbruger
                out EmployeeEmploymentInfoRet.ErrorMessage, out EmployeeEmploymentInfoRet.ErrCode, out LocalSQLDBConnection
                , out int HideInitialPassword);

            if (EmployeeEmploymentInfoRet.ErrCode != 0)
            {
                //-----------------
                // Log Error Message
                //-----------------

                objEventLog.WriteEntry(
                    "(" + Context.Request.Url.AbsolutePath
                    + ")(" + userManagement.GetActualAsyncMethodName()
                    + ") Error."
                    + "\r\nUsername = " + UserName
                    + "\r\nPassword = *****"
                    + "\r\nErrCode = " + EmployeeEmploymentInfoRet.ErrCode.ToString()
                    + "\r\nErrorMessage = " + EmployeeEmploymentInfoRet.ErrorMessage,
                    EventLogEntryType.Error);

                //-----------------
                // Return Result
                //-----------------

                return EmployeeEmploymentInfoRet;
            }

            SqlDataReader myReader;

            //-----------------
            // Execute SQL
            //-----------------

            try
            {
                List<SqlParameter> SQLParameters = new List<SqlParameter>();

                // Convert style 105 reads dd-mm-yyyy text, so the '01-01-1900' fallback becomes
                // the 1900 date when a column is NULL. Employment and department dates both come
                // from StartDato and SlutDato. DepartmentCode is taken from ActivityDisplayName
                // and DepartmentType from RowType.
                SQLStr = @"
Select Distinct 
StudieNr As UserName 

, IsNull(Employee_AutoNumber, '') As EmploymentNumber, IsNull(PrimaryEmployment, '') As PrimaryEmployment, IsNull(Employee_Description, '') As Title, IsNull(Employee_JobEmployment_Description, '') As JobEmployment_Description 
, Convert(datetime, IsNull(StartDato, '01-01-1900'), 105) As Employment_StartDate, Convert(datetime, IsNull(SlutDato, '01-01-1900'), 105) As Employment_EndDate 

, IsNull(AFDELINGSNAVN, '') As DepartmentName, IsNull(ActivityDisplayName, '') As DepartmentCode, IsNull(RowType, '') As DepartmentType, IsNull(ActivityDepartmentName, '') As ActivityDepartmentName, IsNull(ActivityDepartmentNumber, '') As ActivityDepartmentCode 
, Convert(datetime, IsNull(StartDato, '01-01-1900'), 105) As StartDate, Convert(datetime, IsNull(SlutDato, '01-01-1900'), 105) As EndDate 
, IsNull(Employee_Worktime_code, '') As Employee_Worktime_code, IsNull(Employee_Worktime_description, '') As Employee_Worktime_description, IsNull(Employee_Worktime_short_description, '') As Employee_Worktime_short_description 
, IsNull(ExtraWorkTimeCredit, '') As ExtraWorkTimeCredit 

, Convert(datetime, IsNull(SCL_STARTDATO, '01-01-1900'), 105) As Salary_StartDate, Convert(datetime, IsNull(SCL_SLUTDATO, '01-01-1900'), 105) As Salary_EndDate, IsNull(Employee_Part_salary_counter, '') As Employee_Part_salary_counter, IsNull(Employee_Part_salary_denominator, '') As Employee_Part_salary_denominator, IsNull(Employee_Description, '') As Salary_EmploymentCode, IsNull(Employee_Type, '') As Salary_Category 

From Students 
Where 
(UserTypes_ID = 0)
";
                // The filter is skipped when AllUsers is true or Usernames is null; otherwise one
                // placeholder is added per name.
                if (!Employees.AllUsers && Employees.Usernames != null)
                {
                    SQLStr += @" And (StudieNr In (
";
                    int ParameterIndex = 0;
                    foreach (string Username in Employees.Usernames)
                    {
                        SQLStr += " @UserName" + ParameterIndex + ", ";
                        SQLParameters.Add(new SqlParameter("@UserName" + ParameterIndex, Username));
                        ParameterIndex++;
                    }
                    //Remove last commaseperator
                    SQLStr = SQLStr.Substring(0, SQLStr.Length - 2);
                    SQLStr += @"
)) 
";
                }

                // Sorting by UserName is what lets the reader group rows per user by comparing
                // each row with the previous one.
                SQLStr += @" Order By UserName 
";

                SqlCommand myCommand = new SqlCommand(SQLStr, LocalSQLDBConnection);
                myCommand.CommandTimeout = userManagement.CommandTimeOut;
                myCommand.Parameters.AddRange(SQLParameters.ToArray());

                // The reader stays open for the grouping loop below.
                myReader = myCommand.ExecuteReader();
            }
            catch (Exception exc)
            {
                //-----------------
                // Log Error Message
                //-----------------

                objEventLog.WriteEntry(
                    "(" + Context.Request.Url.AbsolutePath
                    + ")(" + userManagement.GetActualAsyncMethodName()
                    + ") SQL Error.\r\n" +
                    exc.Message + "\r\n" + SQLStr,
                    EventLogEntryType.Error);

                // Closed here because this error path returns before the closing lines at the end.
                LocalSQLDBConnection.Close();

                //-----------------
                // Set Error Codes
                //-----------------

                EmployeeEmploymentInfoRet.ErrCode = SQLSelectErrorCode;
                EmployeeEmploymentInfoRet.ErrorMessage = exc.Message;
                return EmployeeEmploymentInfoRet;
            }

            //-----------------
            // Read Data and Fill in Classes
            //-----------------

            try
            {
                // Each key is paired with a Check value from the previous row; Employment,
                // Department and Salary entries each start only when their own key changes.
                string NewUserName = "";
                string UserNameCheck = "";
                string Departmentname = "";
                string DepartmentnameCheck = "";
                string EmploymentNumberCheck = "";
                string EmploymentNumber = "";
                DateTime StartDateSalary;
                DateTime StartDateSalaryCheck;
                // MinValue serves both as the start state and as the value that blocks a salary
                // entry.
                StartDateSalaryCheck = DateTime.MinValue;
                EmployeeEmployment NewEmployeeEmployment = null;
                while (myReader.Read())
                {
                    NewUserName = "";
                    Departmentname = "";
                    EmploymentNumber = "";
                    StartDateSalary = DateTime.MinValue;

                    NewUserName = Convert.ToString(myReader["UserName"]);
                    Departmentname = Convert.ToString(myReader["DepartmentName"]);
                    // Salary_StartDate drives salary grouping. A 1900 fallback date still counts
                    // as a real value here, because only MinValue is excluded.
                    StartDateSalary = Convert.ToDateTime(myReader["Salary_StartDate"]);
                    EmploymentNumber = Convert.ToString(myReader["EmploymentNumber"]);

                    // A new user name finishes the current EmployeeEmployment and starts the next
                    // one.
                    if (NewUserName != UserNameCheck)
                    {
                        if (!String.IsNullOrEmpty(UserNameCheck))
                        {
                            EmployeeEmploymentInfoRet.EmployeesEmployment.Add(NewEmployeeEmployment);
                        }

                        NewEmployeeEmployment = new EmployeeEmployment();
                        NewEmployeeEmployment.UserName = NewUserName;

                        UserNameCheck = NewUserName;
                        // Clearing all three keys lets the first row of each user add its
                        // employment, department and salary, even when they equal the previous
                        // user's.
                        EmploymentNumberCheck = "";
                        DepartmentnameCheck = "";
                        StartDateSalaryCheck = DateTime.MinValue;
                    }

                    // An employment is added when EmploymentNumber is non-empty and differs from
                    // the previous row. The numbers 10, 10, 11 give two employments.
                    if (EmploymentNumber != EmploymentNumberCheck & !String.IsNullOrEmpty(EmploymentNumber))
                    {
                        Employment NewEmployment = new Employment();
                        NewEmployment.EmploymentNumber = Convert.ToString(myReader["EmploymentNumber"]);
                        // Parsed with Convert.ToBoolean. A value it cannot convert throws, and the
                        // catch below reports ReadSQLResultErrorCode.
                        NewEmployment.PrimaryEmployment = Convert.ToBoolean(myReader["PrimaryEmployment"]);
                        NewEmployment.Title = Convert.ToString(myReader["Title"]);
                        NewEmployment.JobEmployment_Description = Convert.ToString(myReader["JobEmployment_Description"]);
                        NewEmployment.StartDate = Convert.ToDateTime(myReader["Employment_StartDate"]);
                        NewEmployment.EndDate = Convert.ToDateTime(myReader["Employment_EndDate"]);
                        NewEmployeeEmployment.Employments.Add(NewEmployment);

                        EmploymentNumberCheck = EmploymentNumber;
                    }

                    // A department is added when DepartmentName is non-empty and differs from the
                    // previous row's name. All its other fields come from that row.
                    if (Departmentname != DepartmentnameCheck & !String.IsNullOrEmpty(Departmentname))
                    {
                        Department NewDepartment = new Department();
                        NewDepartment.DepartmentName = Convert.ToString(myReader["DepartmentName"]);
                        NewDepartment.DepartmentCode = Convert.ToString(myReader["DepartmentCode"]);
                        NewDepartment.DepartmentType = Convert.ToString(myReader["DepartmentType"]);
                        NewDepartment.ActivityDepartmentName = Convert.ToString(myReader["ActivityDepartmentName"]);
                        NewDepartment.ActivityDepartmentCode = Convert.ToString(myReader["ActivityDepartmentCode"]);
                        NewDepartment.ExtraWorkTimeCredit = Convert.ToString(myReader["ExtraWorkTimeCredit"]);
                        NewDepartment.Employee_Worktime_code = Convert.ToString(myReader["Employee_Worktime_code"]);
                        NewDepartment.Employee_Worktime_description = Convert.ToString(myReader["Employee_Worktime_description"]);
                        NewDepartment.Employee_Worktime_short_description = Convert.ToString(myReader["Employee_Worktime_short_description"]);
                        NewEmployeeEmployment.Departments.Add(NewDepartment);

                        DepartmentnameCheck = Departmentname;
                    }

                    // A salary is added when its start date changes from the previous row and is
                    // not MinValue. Start dates d1, d1, d2 give two salaries.
                    if (StartDateSalary != StartDateSalaryCheck & StartDateSalary != DateTime.MinValue)
                    {
                        Salary NewSalary = new Salary();
                        NewSalary.StartDate = Convert.ToDateTime(myReader["Salary_StartDate"]);
                        NewSalary.EndDate = Convert.ToDateTime(myReader["Salary_EndDate"]);
                        NewSalary.Employee_Part_salary_counter = Convert.ToString(myReader["Employee_Part_salary_counter"]);
                        NewSalary.Employee_Part_salary_denominator = Convert.ToString(myReader["Employee_Part_salary_denominator"]);
                        NewSalary.EmploymentCode = Convert.ToString(myReader["Salary_EmploymentCode"]);
                        NewSalary.Category = Convert.ToString(myReader["Salary_Category"]);
                        NewEmployeeEmployment.Salaries.Add(NewSalary);

                        StartDateSalaryCheck = StartDateSalary;
                    }
                }

                // Adds the last user after the loop. Nothing is added when there were no rows.
                if (!String.IsNullOrEmpty(UserNameCheck))
                {
                    EmployeeEmploymentInfoRet.EmployeesEmployment.Add(NewEmployeeEmployment);
                }
            }
            catch (Exception exc)
            {
                // On a read error, the users completed so far stay in the result and the one being
                // assembled is dropped.
                objEventLog.WriteEntry("(" + Context.Request.Url.AbsolutePath + ")(" + userManagement.GetActualAsyncMethodName() + ").\r\n" + exc.Message + "\r\n" + SQLStr, System.Diagnostics.EventLogEntryType.Error);
                EmployeeEmploymentInfoRet.ErrCode = ReadSQLResultErrorCode;
                EmployeeEmploymentInfoRet.ErrorMessage = exc.Message;
            }

            // Runs both on success and after a read error.
            myReader.Close();
            LocalSQLDBConnection.Close();

            return EmployeeEmploymentInfoRet;
        }
        #endregion

        #region Activity methods

        /// <summary>
        /// Returns activities with their participants, courses and teachers. One query joins person
        /// rows with teacher entries twice: first matched on activity and course, then on activity
        /// alone for one admin system. The reader folds the rows, sorted by activity, course, user
        /// and teacher, into nested objects.
        /// </summary>
        [WebMethod]
        public UsersOnActivitiesResult UsersOnActivities(string UserName, string Password,
            ActivityRequest Activities, UserRecordType RecordType)
        {
            UsersOnActivitiesResult UsersOnActivitiesInfoRet = null;
            SqlConnection LocalSQLDBConnection = null;
            string SQLStr = "";

            UsersOnActivitiesInfoRet = new UsersOnActivitiesResult();

            // Same credential check as the other methods. On failure the empty result is returned
            // after logging.
            CheckUserAndPassword(UserName, Password, null, null, 6, //webbruger
                out UsersOnActivitiesInfoRet.ErrorMessage, out UsersOnActivitiesInfoRet.ErrCode, out LocalSQLDBConnection, out int HideInitialPassword);

            if (UsersOnActivitiesInfoRet.ErrCode != 0)
            {
                //-----------------
                // Log Error Message
                //-----------------

                objEventLog.WriteEntry("(" + Context.Request.Url.AbsolutePath
                    + ")(" + userManagement.GetActualAsyncMethodName()
                    + ") Error."
                    + "\r\nUsername = " + UserName
                    + "\r\nPassword = *****"
                    + "\r\nErrCode = " + UsersOnActivitiesInfoRet.ErrCode.ToString()
                    + "\r\nErrorMessage = " + UsersOnActivitiesInfoRet.ErrorMessage,
                    EventLogEntryType.Error);

                //-----------------
                // Return Result
                //-----------------

                return UsersOnActivitiesInfoRet;
            }

            SqlDataReader myReader;

            //-----------------
            // The reason for this is that the data foundation only allows users to be added to classes by the superior administrator.
            // The data foundation changes on adding users from the courses themselves would bypass the middleware and not create any participant records.
            // The data foundation adds a participant.  This is a reason why we must give data from both participant tables - so that the participant 
            // added by the data foundation is also included in the result.
            //-----------------

            //-----------------
            // Execute SQL
            //-----------------

            try
            {
                // Shared by the activity placeholders and the department placeholders added
                // through CreateDepartmentCodeString.
                List<SqlParameter> SQLParameters = new List<SqlParameter>();

                // The inner select (TempTable) takes person rows that have both an activity and a
                // user name; the filters appended below go inside it before ") As TempTable"
                // closes it. The outer Case columns fill the second teacher set only when the
                // course-matched TeacherSSN is empty, so each row carries at most one non-empty
                // teacher SSN.
                SQLStr = @"
Select Distinct TempTable2.* 

, Case When TempTable2.TeacherSSN = '' Then IsNull(SkemaBrikkerNewEntries.TeacherSSN, '') Else '' End As LectioCourseTeacherSSN 
, Case When TempTable2.TeacherInitials = '' Then IsNull(SkemaBrikkerNewEntries.TeacherInitials, '') Else '' End As LectioCourseTeacherInitials 
, Case When TempTable2.Firstname = '' Then IsNull(SkemaBrikkerNewEntries.Firstname, '') Else '' End As LectioCourseTeacherFirstname 
, Case When TempTable2.LastName = '' Then IsNull(SkemaBrikkerNewEntries.LastName, '') Else '' End As LectioCourseTeacherLastName 

From (
Select Distinct TempTable.*, IsNull(TeacherSSN, '') As TeacherSSN, IsNull(TeacherInitials, '') As TeacherInitials, IsNull(Firstname, '') As Firstname, IsNull(LastName, '') As LastName From ( 
Select Distinct 
Aktivitet As Activity, IsNull(ActivityDepartmentNumber , '') As ActivityDepartmentNumber , IsNull(AktivitetsID, '') As ActivityID, IsNull(ActivityDisplayName, '') As ActivityDisplayName, IsNull(Kort_Betegnelse, '') As Activity_ShortDescription, IsNull(ActivityDescription, '') As ActivityDescription 

, IsNull(Course_ID, '') As Course_ID, IsNull(Skolefag, '') As Course, IsNull(Skolefag_betegnelse, '') As Course_Description, IsNull(Skolefag_Kort_Betegnelse, '') As Course_ShortDescription 
, IsNull(Studienr, '') As UserName 

, Convert(datetime, IsNull(StartDato, '01-01-1900'), 105) As StartDate, Convert(datetime, IsNull(SlutDato, '01-01-1900'), 105) As EndDate 
, Convert(datetime, IsNull(Aktiviteter_StartDato, '01-01-1900'), 105) As Activity_StartDate, Convert(datetime, IsNull(Aktiviteter_SlutDato, '01-01-1900'), 105) As Activity_EndDate 
, IsNull(RowType, '') As RowType 

From 
Students 

Where 
(IsNull(Aktivitet, '') <> '') 
And (IsNull(Studienr, '') <> '') 
";

                // " 23:59:00" is appended to the end date before conversion, so an activity ending
                // today still passes until 23:59. A NULL end date falls back to 1900 and fails the
                // test.
                if (Activities.OnlyActiveActivities)
                {
                    SQLStr += @" And (Convert(datetime, IsNull(Aktiviteter_SlutDato, '01-01-1900') + ' 23:59:00', 105) >= GetDate()) 
";
                    // The activity must also be listed in Table_Aktivitet.
                    SQLStr += @" And (AKTIVITET In (select Aktivitet From Table_Aktivitet)) 
";
                }

                // Enum values other than Students and Employees, including undefined ones, add no
                // type filter, the same as All.
                switch (RecordType)
                {
                    case UserRecordType.Students:
                        SQLStr += @" And (UserTypes_ID = 1) 
";
                        break;
                    case UserRecordType.Employees:
                        SQLStr += @" And (UserTypes_ID = 0) 
";
                        break;
                    case UserRecordType.All:

                        break;
                }

                // Applies only when the caller sets AllActivities to false and supplies a list.
                // Each name becomes an @Activity placeholder.
                if (!Activities.AllActivities && Activities.Activities != null)
                {
                    SQLStr += @" And (Aktivitet In (
";
                    int ParameterIndex = 0;
                    foreach (string Activity in Activities.Activities)
                    {
                        SQLStr += " @Activity" + ParameterIndex + ", ";
                        SQLParameters.Add(new SqlParameter("@Activity" + ParameterIndex, Activity));
                        ParameterIndex++;
                    }
                    //Remove last commaseperator
                    SQLStr = SQLStr.Substring(0, SQLStr.Length - 2);
                    SQLStr += @"
)) 
";
                }

                // Must run after the activity placeholders are added, since both share
                // SQLParameters. The department filter lands inside the inner select, where
                // Students is in scope.
                SQLStr += CreateDepartmentCodeString(Activities.AllDepartments, Activities.DepartmentNames, SQLParameters);

                // string.Format fills only {0}, with 3, in the second teacher join's
                // AdminSystems_ID test. The --where line is part of the SQL text, and SQL Server
                // treats it as a comment. The final Order By sorts rows into the grouping order
                // the reader relies on.
                SQLStr += string.Format(@"
) As TempTable 

Left Outer Join (
Select Distinct Activity, CPR As TeacherSSN, Initialer As TeacherInitials, Fornavne As Firstname, Efternavn As LastName, IsNull(SKFA_ID, '') As Course_ID
From SkemaBrikkerNewEntries
Join SkemaBrikkerAdminServers On (SkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID = SkemaBrikkerAdminServers.SkemaBrikkerAdminServers_ID)
Where
(CPR Is Not Null)
And (Activity Is Not Null)
) As SkemaBrikkerNewEntries On (TempTable.Activity = SkemaBrikkerNewEntries.Activity) And (TempTable.Course_ID = SkemaBrikkerNewEntries.Course_ID) 

) As TempTable2 

Left Outer Join (
Select Distinct Activity, CPR As TeacherSSN, Initialer As TeacherInitials, Fornavne As Firstname, Efternavn As LastName
From SkemaBrikkerNewEntries
Join SkemaBrikkerAdminServers On (SkemaBrikkerNewEntries.SkemaBrikkerAdminServers_ID = SkemaBrikkerAdminServers.SkemaBrikkerAdminServers_ID) 
Join AdminServers On AdminServers.ID = SkemaBrikkerAdminServers.AdminServers_ID
Where 
(AdminServers.AdminSystems_ID = {0})
And (CPR Is Not Null) And (Activity Is Not Null)
) As SkemaBrikkerNewEntries On (TempTable2.Activity = SkemaBrikkerNewEntries.Activity) 

--where TempTable2.Activity Like 'hb_%' And TempTable2.Activity like 'HB_13hx3bengfys'  

Order By TempTable2.Activity, TempTable2.Course, UserName, TeacherSSN, LectioCourseTeacherSSN 
", 3);

                // Runs on the connection returned by the credential check.
                SqlCommand myCommand = new SqlCommand(SQLStr, LocalSQLDBConnection);

                myCommand.CommandTimeout = userManagement.CommandTimeOut;
                myCommand.Parameters.AddRange(SQLParameters.ToArray());

                myReader = myCommand.ExecuteReader();
            }
            catch (Exception exc)
            {
                //-----------------
                // Log Error Message
                //-----------------

                objEventLog.WriteEntry("(" + Context.Request.Url.AbsolutePath + ")(" + userManagement.GetActualAsyncMethodName() + ") SQL Error.\r\n" +
                    exc.Message + "\r\n" +
                    SQLStr, EventLogEntryType.Error);

                // Closed here because this error path returns before the closing lines at the end.
                LocalSQLDBConnection.Close();

                //-----------------
                // Set Error Codes
                //-----------------

                UsersOnActivitiesInfoRet.ErrCode = SQLSelectErrorCode;
                UsersOnActivitiesInfoRet.ErrorMessage = exc.Message;
                return UsersOnActivitiesInfoRet;
            }

            //-----------------
            // Read Data and Fill in Classes
            //-----------------

            try
            {
                // Each key has a Check value holding the previous row's value. Activity, course,
                // user and teacher changes are detected by comparing with those values.
                string NewUserName = "";
                string UserNameCheck = "";
                string Activity = "";
                string ActivityCheck = "";
                string TeacherSSN = "";
                string TeacherSSNCheck = "";
                string LectioCourseTeacherSSN = "";
                string LectioCourseTeacherSSNCheck = "";
                string Course = "";
                string CourseCheck = "";
                // NewCourse is the course currently receiving participants and teachers. It is
                // reset to null whenever a new activity starts.
                Activity NewActivity = null;
                Course NewCourse = null;
                // Dates last seen for the current user. They decide whether a repeated row for the
                // same user needs merging.
                DateTime ParticipantStartDateCheck = new DateTime();
                DateTime ParticipantEndDateCheck = new DateTime();

                while (myReader.Read())
                {
                    NewUserName = "";
                    Activity = "";
                    TeacherSSN = "";
                    LectioCourseTeacherSSN = "";
                    Course = "";

                    // UserName is never empty here, because the inner query excludes rows with an
                    // empty Studienr.
                    NewUserName = Convert.ToString(myReader["UserName"]);
                    Activity = Convert.ToString(myReader["Activity"]);
                    TeacherSSN = Convert.ToString(myReader["TeacherSSN"]);
                    LectioCourseTeacherSSN = Convert.ToString(myReader["LectioCourseTeacherSSN"]);
                    Course = Convert.ToString(myReader["Course"]);

                    //-----------------
                    // New Activity
                    //-----------------

                    if (Activity != ActivityCheck)
                    {
                        //-----------------
                        // Add Last Activity to List
                        //-----------------

                        if (!String.IsNullOrEmpty(ActivityCheck))
                        {
                            // Adds the finished activity before starting the next one. Skipped on
                            // the first row.
                            UsersOnActivitiesInfoRet.Activities.Add(NewActivity);
                        }

                        NewActivity = new Activity();

                        // Header fields come from the activity's first row. Only the two dates are
                        // revisited on later rows.
                        NewActivity.RowType = Convert.ToString(myReader["RowType"]);
                        NewActivity.ActivityField = Activity;
                        NewActivity.ActivityDisplayName = Convert.ToString(myReader["ActivityDisplayName"]);
                        NewActivity.ActivityDescription = Convert.ToString(myReader["ActivityDescription"]);
                        NewActivity.Activity_ShortDescription = Convert.ToString(myReader["Activity_ShortDescription"]);
                        NewActivity.ActivityDepartmentNumber = Convert.ToString(myReader["ActivityDepartmentNumber"]);
                        NewActivity.Activity_StartDate = Convert.ToDateTime(myReader["Activity_StartDate"]);
                        NewActivity.Activity_EndDate = Convert.ToDateTime(myReader["Activity_EndDate"]);

                        // All per-activity keys are cleared, so every course, user and teacher of
                        // the new activity is compared afresh.
                        ActivityCheck = Activity;
                        UserNameCheck = "";
                        TeacherSSNCheck = "";
                        CourseCheck = "";
                        LectioCourseTeacherSSNCheck = "";
                        NewCourse = null;
                        ParticipantStartDateCheck = DateTime.MinValue;
                        ParticipantEndDateCheck = DateTime.MinValue;
                    }
                    else
                    {
                        // Later rows of the same activity widen its date span, so the earliest
                        // Activity_StartDate and the latest Activity_EndDate win.
                        if (NewActivity.Activity_StartDate > Convert.ToDateTime(myReader["Activity_StartDate"]))
                        {
                            NewActivity.Activity_StartDate = Convert.ToDateTime(myReader["Activity_StartDate"]);
                        }
                        if (NewActivity.Activity_EndDate < Convert.ToDateTime(myReader["Activity_EndDate"]))
                        {
                            NewActivity.Activity_EndDate = Convert.ToDateTime(myReader["Activity_EndDate"]);
                        }
                    }

                    // Within an activity, rows are sorted by course and empty course values sort
                    // first. Rows without a course therefore arrive while NewCourse is still null
                    // and feed only the activity.
                    if (Course != CourseCheck & !String.IsNullOrEmpty(Course))
                    {
                        NewCourse = new Course();

                        NewCourse.CourseField = Convert.ToString(myReader["Course"]);
                        NewCourse.Course_Description = Convert.ToString(myReader["Course_Description"]);
                        NewCourse.Course_ShortDescription = Convert.ToString(myReader["Course_ShortDescription"]);

                        NewActivity.Courses.Add(NewCourse);

                        CourseCheck = Course;
                        // Clearing the user and teacher keys makes the first row of each course
                        // add its user and teachers to that course.
                        UserNameCheck = "";
                        TeacherSSNCheck = "";
                        LectioCourseTeacherSSNCheck = "";

                    }

                    //-----------------
                    // New Participant
                    //-----------------

                    if (NewUserName != UserNameCheck & !String.IsNullOrEmpty(NewUserName))
                    {
                        // An activity lists each user once, even when the same user reappears
                        // under another course. In that case only the course gets a new entry, and
                        // the activity entry keeps its earlier dates.
                        if (NewActivity.Participants.Find(x => x.UserName == NewUserName) == null)
                        {
                            ActivityParticipants NewParticipant = new ActivityParticipants();
                            NewParticipant.UserName = Convert.ToString(myReader["UserName"]);
                            NewParticipant.StartDate = Convert.ToDateTime(myReader["StartDate"]);
                            NewParticipant.EndDate = Convert.ToDateTime(myReader["EndDate"]);

                            NewActivity.Participants.Add(NewParticipant);
                        }

                        // Course participation is recorded only when a course is current. Its
                        // dates are taken from the same row as the activity entry's.
                        if (NewCourse != null)
                        {
                            if (NewCourse.Participants.Find(x => x.UserName == NewUserName) == null)
                            {
                                CourseParticipants NewCourseParticipant = new CourseParticipants();
                                NewCourseParticipant.UserName = Convert.ToString(myReader["UserName"]);
                                NewCourseParticipant.StartDate = Convert.ToDateTime(myReader["StartDate"]);
                                NewCourseParticipant.EndDate = Convert.ToDateTime(myReader["EndDate"]);

                                NewCourse.Participants.Add(NewCourseParticipant);
                            }
                        }
                        // Remembers the dates just seen, so the next row for this user merges only
                        // if its dates differ.
                        ParticipantStartDateCheck = Convert.ToDateTime(myReader["StartDate"]);
                        ParticipantEndDateCheck = Convert.ToDateTime(myReader["EndDate"]);
                        UserNameCheck = NewUserName;
                    }
                    else if (UserNameCheck == NewUserName)
                    {
                        // Same user as the previous row but with other dates, so the stored
                        // entries are widened. For rows (s1, e1) then (s0, e1), where s0 is
                        // earlier, StartDate moves to s0 and EndDate stays e1.
                        if ((ParticipantStartDateCheck != Convert.ToDateTime(myReader["StartDate"])) | (ParticipantEndDateCheck != Convert.ToDateTime(myReader["EndDate"])))
                        {
                            ActivityParticipants NewParticipant = null;
                            if (NewActivity != null)
                            {
                                // Looks up the entry created when the user was first seen in this
                                // activity. The next lookup does the same for the current course.
                                NewParticipant = NewActivity.Participants.Find(x => x.UserName == NewUserName);
                            }

                            CourseParticipants NewCourseParticipant = null;
                            if (NewCourse != null)
                            {
                                NewCourseParticipant = NewCourse.Participants.Find(x => x.UserName == NewUserName);
                            }

                            // Start dates only move earlier. The remembered start date is updated
                            // whenever an entry changes.
                            if ((NewParticipant != null) && (NewParticipant.StartDate > Convert.ToDateTime(myReader["StartDate"])))
                            {
                                NewParticipant.StartDate = Convert.ToDateTime(myReader["StartDate"]);
                                ParticipantStartDateCheck = Convert.ToDateTime(myReader["StartDate"]);
                            }

                            if ((NewCourseParticipant != null) && (NewCourseParticipant.StartDate > Convert.ToDateTime(myReader["StartDate"])))
                            {
                                NewCourseParticipant.StartDate = Convert.ToDateTime(myReader["StartDate"]);
                                ParticipantStartDateCheck = Convert.ToDateTime(myReader["StartDate"]);
                            }

                            // End dates only move later, for both the activity entry and the
                            // course entry.
                            if ((NewParticipant != null) && (NewParticipant.EndDate < Convert.ToDateTime(myReader["EndDate"])))
                            {
                                NewParticipant.EndDate = Convert.ToDateTime(myReader["EndDate"]);
                                ParticipantEndDateCheck = Convert.ToDateTime(myReader["EndDate"]);
                            }

                            if ((NewCourseParticipant != null) && (NewCourseParticipant.EndDate < Convert.ToDateTime(myReader["EndDate"])))
                            {
                                NewCourseParticipant.EndDate = Convert.ToDateTime(myReader["EndDate"]);
                                ParticipantEndDateCheck = Convert.ToDateTime(myReader["EndDate"]);
                            }
                            
                        }
                    }

                    //-----------------
                    // New Teacher
                    //-----------------

                    if (TeacherSSN != TeacherSSNCheck & !String.IsNullOrEmpty(TeacherSSN) & NewActivity != null)
                    {
                        // Teachers are deduplicated by SSN per activity. The first row that
                        // supplies an SSN decides which names are kept.
                        if (NewActivity.Teachers.Find(x => x.SSN == TeacherSSN) == null)
                        {
                            Teacher NewTeacher = new Teacher();
                            NewTeacher.SSN = TeacherSSN;
                            NewTeacher.Initials = Convert.ToString(myReader["TeacherInitials"]);
                            NewTeacher.Firstname = Convert.ToString(myReader["Firstname"]);
                            NewTeacher.LastName = Convert.ToString(myReader["LastName"]);

                            NewActivity.Teachers.Add(NewTeacher);
                        }
                        // Course teachers get only the SSN, deduplicated per course.
                        if (NewCourse != null)
                        {
                            if (NewCourse.Teachers.Find(x => x.SSN == TeacherSSN) == null)
                            {
                                Teacher NewTeacher = new Teacher();
                                NewTeacher.SSN = TeacherSSN;
                                NewCourse.Teachers.Add(NewTeacher);
                            }
                        }

                        // Remembers the SSN, so repeated rows with the same teacher skip the
                        // lookups.
                        TeacherSSNCheck = TeacherSSN;
                    }

                    //-----------------
                    // New Teacher based on course
                    //-----------------
                    if (LectioCourseTeacherSSN != LectioCourseTeacherSSNCheck & !String.IsNullOrEmpty(LectioCourseTeacherSSN) & NewActivity != null)
                    {
                        // The second teacher set, from the activity-only join, is handled like the
                        // first but reads the columns produced by the Case expressions. A teacher
                        // already added from either set is not added again.
                        if (NewActivity.Teachers.Find(x => x.SSN == LectioCourseTeacherSSN) == null)
                        {
                            Teacher NewTeacher = new Teacher();
                            NewTeacher.SSN = LectioCourseTeacherSSN;
                            NewTeacher.Initials = Convert.ToString(myReader["LectioCourseTeacherInitials"]);
                            NewTeacher.Firstname = Convert.ToString(myReader["LectioCourseTeacherFirstname"]);
                            NewTeacher.LastName = Convert.ToString(myReader["LectioCourseTeacherLastName"]);

                            NewActivity.Teachers.Add(NewTeacher);
                        }
                        if (NewCourse != null)
                        {
                            if (NewCourse.Teachers.Find(x => x.SSN == LectioCourseTeacherSSN) == null)
                            {
                                Teacher NewTeacher = new Teacher();
                                NewTeacher.SSN = LectioCourseTeacherSSN;
                                NewCourse.Teachers.Add(NewTeacher);
                            }
                        }

                        LectioCourseTeacherSSNCheck = LectioCourseTeacherSSN;
                    }
                }

                // Adds the last activity after the loop. Nothing is added when there were no rows.
                if (!String.IsNullOrEmpty(ActivityCheck))
                {
                    UsersOnActivitiesInfoRet.Activities.Add(NewActivity);
                }
            }
            catch (Exception exc)
            {
                // On a read error, the activities completed so far stay in the result and the one
                // being assembled is dropped.
                objEventLog.WriteEntry("(" + Context.Request.Url.AbsolutePath + ")(" + userManagement.GetActualAsyncMethodName() + ").\r\n" + exc.Message + "\r\n" + SQLStr, System.Diagnostics.EventLogEntryType.Error);
                UsersOnActivitiesInfoRet.ErrCode = ReadSQLResultErrorCode;
                UsersOnActivitiesInfoRet.ErrorMessage = exc.Message;
            }

            // Runs both on success and after a read error.
            myReader.Close();
            LocalSQLDBConnection.Close();

            return UsersOnActivitiesInfoRet;
        }

        /// <summary>
        /// Returns personal and education data for students (UserTypes_ID 1), one Student per
        /// distinct StudieNr. Filtering, sorting and password generation work as in
        /// EmployeePersonalInfo; AlternativID and educations are added.
        /// </summary>
        [WebMethod]
        public async Task<StudentResult> StudentPersonalInfo(string UserName, string Password, UserRequest Students)
        {
            SqlConnection LocalSQLDBConnection = null;
            string SQLStr = "";
            StudentResult StudentPersonalInfoRet = new StudentResult();
            // Same credential check as the other methods. A nonzero ErrCode is logged and returned
            // before any query runs.
            CheckUserAndPassword(UserName, Password, null, null, 6, //webbruger
                out StudentPersonalInfoRet.ErrorMessage, out StudentPersonalInfoRet.ErrCode, out LocalSQLDBConnection,
                out int HideInitialPassword);

            if (StudentPersonalInfoRet.ErrCode != 0)
            {
                //-----------------
                // Log Error Message
                //-----------------

                objEventLog.WriteEntry(
                    "(" + Context.Request.Url.AbsolutePath
                    + ")(" + userManagement.GetActualAsyncMethodName()
                    + ") Error."
                    + "\r\nUsername = " + UserName
                    + "\r\nPassword = *****"
                    + "\r\nErrCode = " + StudentPersonalInfoRet.ErrCode.ToString()
                    + "\r\nErrorMessage = " + StudentPersonalInfoRet.ErrorMessage,
                    EventLogEntryType.Error);

                //-----------------
                // Return Result
                //-----------------

                return StudentPersonalInfoRet;
            }

            SqlDataReader myReader;

            //-----------------
            // Execute SQL
            //-----------------

            try
            {
                List<SqlParameter> SQLParameters = new List<SqlParameter>();

                // Student rows carry one education's fields per row. Date columns use the 1900
                // fallback with style 105, and the row order set below lets the reader group rows
                // per student.
                SQLStr = @"
Select Distinct 
AdminSystem, IDFromAdministrativeSystem, StudieNr As UserName 
, CPR As SSN, IsNull(ForNavne, '') As GivenName, IsNull(Efternavn, '') As LastName, IsNull(AlternativID, '') As AlternativID 
, IsNull(MobilePhone, '') As MobilePhone, IsNull(PhoneNumber, '') As PhoneNumber 
, IsNull(Adresse, '') As Address, IsNull(Sted, '') As Place, IsNull(PostNummer, '') As PostalCode, IsNull(City, '') As City 
, IsNull(PrivateMail, '') As PrivateMail 
, IsNull(AFDELINGSNAVN, '') As DepartmentName, IsNull(ElevAfdelingsKode, '') As DepartmentCode 
, IsNull(Betegnelse, '') As EducationName, IsNull(EducationCode, '') As EducationCode, Convert(datetime, IsNull(AFGANGSDATO, '01-01-1900'), 105) As EducationEndDate, Convert(datetime, IsNull(EnrollmentDate, '01-01-1900'), 105) As EnrollmentDate 
, Convert(datetime, IsNull(StudyStart_Department, '01-01-1900'), 105) As StudyStart_Department, Convert(datetime, IsNull(StudyStart_Education, '01-01-1900'), 105) As StudyStart_Education 
, IsNull(DepartureCauseCode, '') As DepartureCauseCode, IsNull(DepartureCause_Description, '') As DepartureCause_Description, IsNull(DepartureCause_Short_Description, '') As DepartureCause_Short_Description 
, Convert(datetime, IsNull(Expected_EducationEndDate, '01-01-1900'), 105) As Expected_EducationEndDate 
, IsNull(StudyCounselorSSN, '') As StudyCounselorSSN, IsNull(StudyCounselor_Name, '') As StudyCounselor_Name, IsNull(StudyCounselor_SurName, '') As StudyCounselor_SurName 
, IsNull(Internship_CounselorSSN, '') As Internship_CounselorSSN, IsNull(Internship_ContactName, '') As Internship_ContactName, IsNull(Internship_ContactSurName, '') As Internship_ContactSurName 
, IsNull(RegistrationForm_Code, '') As RegistrationForm_Code, IsNull(RegistrationForm_Description, '') As RegistrationForm_Description, IsNull(RegistrationForm_Short_Description, '') As RegistrationForm_Short_Description 
, IsNull(UniLogin, '') As UniLogin
, IsNull(Skolekode, '') As Skolekode

From Students 
Where 
(UserTypes_ID = 1)
";
                // A null Usernames array means no name filter, even when AllUsers is false.
                if (!Students.AllUsers && Students.Usernames != null)
                {
                    SQLStr += @" And (StudieNr In (
";
                    int ParameterIndex = 0;
                    foreach (string Username in Students.Usernames)
                    {
                        SQLStr += " @UserName" + ParameterIndex + ", ";
                        SQLParameters.Add(new SqlParameter("@UserName" + ParameterIndex, Username));
                        ParameterIndex++;
                    }
                    //Remove last commaseperator
                    SQLStr = SQLStr.Substring(0, SQLStr.Length - 2);
                    SQLStr += @"
)) 
";
                }

                // Sorting by UserName is required for the previous-row grouping in the reading
                // loop.
                SQLStr += @" Order By UserName 
";

                SqlCommand myCommand = new SqlCommand(SQLStr, LocalSQLDBConnection);
                myCommand.CommandTimeout = userManagement.CommandTimeOut;
                myCommand.Parameters.AddRange(SQLParameters.ToArray());

                myReader = myCommand.ExecuteReader();
            }
            catch (Exception exc)
            {
                //-----------------
                // Log Error Message
                //-----------------

                objEventLog.WriteEntry(
                    "(" + Context.Request.Url.AbsolutePath
                    + ")(" + userManagement.GetActualAsyncMethodName()
                    + ") SQL Error.\r\n" + exc.Message + "\r\n" + SQLStr,
                    EventLogEntryType.Error);

                // Closed here because this error path returns before the closing lines at the end.
                LocalSQLDBConnection.Close();

                //-----------------
                // Set Error Codes
                //-----------------

                StudentPersonalInfoRet.ErrCode = SQLSelectErrorCode;
                StudentPersonalInfoRet.ErrorMessage = exc.Message;
                return StudentPersonalInfoRet;
            }

            //-----------------
            // Read Data and Fill in Classes
            //-----------------

            try
            {
                // Each key is paired with a Check value from the previous row, and a list entry
                // starts only when the key changes.
                string NewUserName = "";
                string UserNameCheck = "";
                string FromAdminSystem = "";
                string FromAdminSystemCheck = "";
                string Address = "";
                string AddressCheck = "";
                string PrivateMail = "";
                string PrivateMailCheck = "";
                string PhoneNumber = "";
                string PhoneNumberCheck = "";
                string MobilePhone = "";
                string MobilePhoneCheck = "";
                string Education = "";
                string EducationCheck = "";
                Student NewStudent = null;

                while (myReader.Read())
                {
                    NewUserName = "";
                    FromAdminSystem = "";
                    Address = "";
                    PrivateMail = "";
                    PhoneNumber = "";
                    MobilePhone = "";
                    Education = "";

                    NewUserName = Convert.ToString(myReader["UserName"]);
                    FromAdminSystem = Convert.ToString(myReader["AdminSystem"]);
                    Address = Convert.ToString(myReader["Address"]);
                    PrivateMail = Convert.ToString(myReader["PrivateMail"]);
                    PhoneNumber = Convert.ToString(myReader["PhoneNumber"]);
                    MobilePhone = Convert.ToString(myReader["MobilePhone"]);
                    Education = Convert.ToString(myReader["EducationName"]);

                    // A new user name finishes the current student. The first row skips the add
                    // because no student has been started.
                    if (NewUserName != UserNameCheck)
                    {
                        if (!String.IsNullOrEmpty(UserNameCheck))
                        {
                            StudentPersonalInfoRet.Students.Add(NewStudent);
                        }

                        NewStudent = new Student();
                        NewStudent.UserName = NewUserName;
                        NewStudent.SSN = Convert.ToString(myReader["SSN"]);
                        NewStudent.GivenName = Convert.ToString(myReader["GivenName"]);
                        NewStudent.SurName = Convert.ToString(myReader["LastName"]);
                        NewStudent.UniLogin = Convert.ToString(myReader["UniLogin"]);

                        if (Students.ShowInitialPassword)
                        {
                            // Called once per distinct student, and only when ShowInitialPassword
                            // is set. The first entry's Value becomes the password.
                            var pass = await userManagement.GeneratePassword(new List<string> { NewUserName },false, LocalSQLDBConnection);
                            NewStudent.InitialPassword = pass.First().Value;
                        }

                        UserNameCheck = NewUserName;
                        FromAdminSystemCheck = "";
                        AddressCheck = "";
                        PrivateMailCheck = "";
                        PhoneNumberCheck = "";
                        MobilePhoneCheck = "";
                        EducationCheck = "";
                    }

                    // Skolekode is collected from every row of the student, ignoring case when
                    // checking for duplicates.
                    string InstitutionNumber = Convert.ToString(myReader["Skolekode"]);
                    if (!string.IsNullOrWhiteSpace(InstitutionNumber))
                    {
                        string number = NewStudent.InstitutionNumbers.FirstOrDefault(x => x.Equals(myReader["Skolekode"].ToString(), StringComparison.OrdinalIgnoreCase));
                        if (number == null)
                        {
                            NewStudent.InstitutionNumbers.Add(Convert.ToString(myReader["Skolekode"]));
                        }
                    }

                    // Only a change from the previous row is tested here, with no emptiness test.
                    // An empty AdminSystem following a non-empty one adds an entry with an empty
                    // system name, while on a student's first row an empty value equals the
                    // cleared key and adds nothing.
                    if (FromAdminSystem != FromAdminSystemCheck)
                    {
                        AdministrativeSystem NewAdministrativeSystem = new AdministrativeSystem();
                        NewAdministrativeSystem.FromAdminSystem = Convert.ToString(myReader["AdminSystem"]);
                        NewAdministrativeSystem.IDFromAdministrativeSystem = Convert.ToString(myReader["IDFromAdministrativeSystem"]);
                        NewAdministrativeSystem.AlternativID = Convert.ToString(myReader["AlternativID"]);
                        NewStudent.AdministrativeSystem.Add(NewAdministrativeSystem);

                        FromAdminSystemCheck = FromAdminSystem;
                    }

                    // Addresses, private mails and phone numbers each follow the previous-row rule
                    // with an emptiness test.
                    if (Address != AddressCheck & !String.IsNullOrEmpty(Address))
                    {
                        Address NewAddress = new Address();
                        NewAddress.AddressField = Convert.ToString(myReader["Address"]);
                        NewAddress.Place = Convert.ToString(myReader["Place"]);
                        NewAddress.PostalCode = Convert.ToString(myReader["PostalCode"]);
                        NewAddress.City = Convert.ToString(myReader["City"]);
                        NewStudent.Addresses.Add(NewAddress);

                        AddressCheck = Address;
                    }

                    if (PrivateMail != PrivateMailCheck & !String.IsNullOrEmpty(PrivateMail))
                    {
                        PrivateMail NewPrivateMail = new PrivateMail();
                        NewPrivateMail.PrivateMailField = Convert.ToString(myReader["PrivateMail"]);
                        NewStudent.PrivateMailAddresses.Add(NewPrivateMail);

                        PrivateMailCheck = PrivateMail;
                    }

                    if (PhoneNumber != PhoneNumberCheck & !String.IsNullOrEmpty(PhoneNumber))
                    {
                        PhoneNumber NewPhoneNumber = new PhoneNumber();
                        NewPhoneNumber.PhoneNumberField = Convert.ToString(myReader["PhoneNumber"]);
                        NewStudent.PhoneNumbers.Add(NewPhoneNumber);

                        PhoneNumberCheck = PhoneNumber;
                    }

                    if (MobilePhone != MobilePhoneCheck & !String.IsNullOrEmpty(MobilePhone))
                    {
                        MobilePhone NewMobilePhone = new MobilePhone();
                        NewMobilePhone.MobilePhoneField = Convert.ToString(myReader["MobilePhone"]);
                        NewStudent.MobilePhones.Add(NewMobilePhone);

                        MobilePhoneCheck = MobilePhone;
                    }

                    // Educations follow the previous-row rule keyed on EducationName. All other
                    // education fields come from the row that starts the education.
                    if (Education != EducationCheck & !String.IsNullOrEmpty(Education))
                    {
                        Education NewEducation = new Education();
                        NewEducation.EducationName = Convert.ToString(myReader["EducationName"]);
                        NewEducation.EducationCode = Convert.ToString(myReader["EducationCode"]);
                        NewEducation.EnrollmentDate = Convert.ToDateTime(myReader["EnrollmentDate"]);
                        NewEducation.EndDate = Convert.ToDateTime(myReader["EducationEndDate"]);
                        NewEducation.Expected_EducationEndDate = Convert.ToDateTime(myReader["Expected_EducationEndDate"]);
                        NewEducation.StudyStart_Education = Convert.ToDateTime(myReader["StudyStart_Education"]);
                        NewEducation.DepartureCauseCode = Convert.ToString(myReader["DepartureCauseCode"]);
                        NewEducation.DepartureCause_Description = Convert.ToString(myReader["DepartureCause_Description"]);
                        NewEducation.DepartureCause_Short_Description = Convert.ToString(myReader["DepartureCause_Short_Description"]);
                        NewEducation.RegistrationForm_Code = Convert.ToString(myReader["RegistrationForm_Code"]);
                        NewEducation.RegistrationForm_Description = Convert.ToString(myReader["RegistrationForm_Description"]);
                        NewEducation.RegistrationForm_Short_Description = Convert.ToString(myReader["RegistrationForm_Short_Description"]);
                        NewEducation.StudyCounselorSSN = Convert.ToString(myReader["StudyCounselorSSN"]);
                        NewEducation.StudyCounselor_Name = Convert.ToString(myReader["StudyCounselor_Name"]);
                        NewEducation.StudyCounselor_SurName = Convert.ToString(myReader["StudyCounselor_SurName"]);
                        NewEducation.Internship_CounselorSSN = Convert.ToString(myReader["Internship_CounselorSSN"]);
                        NewEducation.Internship_ContactName = Convert.ToString(myReader["Internship_ContactName"]);
                        NewEducation.Internship_ContactSurName = Convert.ToString(myReader["Internship_ContactSurName"]);
                        NewEducation.DepartmentName = Convert.ToString(myReader["DepartmentName"]);
                        NewEducation.DepartmentCode = Convert.ToString(myReader["DepartmentCode"]);
                        NewEducation.StudyStart_Department = Convert.ToDateTime(myReader["StudyStart_Department"]);
                        NewStudent.Educations.Add(NewEducation);

                        EducationCheck = Education;
                    }
                }

                // Adds the last student after the loop. Nothing is added when there were no rows.
                if (!String.IsNullOrEmpty(UserNameCheck))
                {
                    StudentPersonalInfoRet.Students.Add(NewStudent);
                }
            }
            catch (Exception exc)
            {
                // On a read error, the students completed so far stay in the result and the one
                // being assembled is dropped.
                objEventLog.WriteEntry("(" + Context.Request.Url.AbsolutePath + ")(" + userManagement.GetActualAsyncMethodName() + ").\r\n" + exc.Message + "\r\n" + SQLStr, System.Diagnostics.EventLogEntryType.Error);
                StudentPersonalInfoRet.ErrCode = ReadSQLResultErrorCode;
                StudentPersonalInfoRet.ErrorMessage = exc.Message;
            }

            myReader.Close();
            LocalSQLDBConnection.Close();

            return StudentPersonalInfoRet;
        }

        /// <summary>
        /// Returns activity header data for every row that has an activity, without participants,
        /// teachers or courses. From the request, only OnlyActiveActivities, AllActivities and
        /// Activities are read.
        /// </summary>
        [WebMethod]
        public ActivitiesResult ActivitiesInfo(string UserName, string Password, ActivityRequest Activities)
        {
            SqlConnection LocalSQLDBConnection = null;
            string SQLStr = "";
            ActivitiesResult ActivitiesInfoRet = new ActivitiesResult();

            CheckUserAndPassword(UserName, Password, null, null, 6, //webbruger
                out ActivitiesInfoRet.ErrorMessage, out ActivitiesInfoRet.ErrCode, out LocalSQLDBConnection, out int HideInitialPassword);

            if (ActivitiesInfoRet.ErrCode != 0)
            {
                //-----------------
                // Log Error Message
                //-----------------

                objEventLog.WriteEntry(
                    "(" + Context.Request.Url.AbsolutePath
                    + ")(" + userManagement.GetActualAsyncMethodName()
                    + ") Error."
                    + "\r\nUsername = " + UserName
                    + "\r\nPassword = *****"
                    + "\r\nErrCode = " + ActivitiesInfoRet.ErrCode.ToString()
                    + "\r\nErrorMessage = " + ActivitiesInfoRet.ErrorMessage,
                    EventLogEntryType.Error);

                //-----------------
                // Return Result
                //-----------------

                return ActivitiesInfoRet;
            }

            //-----------------
            // Execute SQL
            //-----------------

            SqlDataReader myReader;
            try
            {
                List<SqlParameter> SQLParameters = new List<SqlParameter>();

                // Selects the activity columns only. Distinct still leaves one row per differing
                // combination, so an activity can appear on several rows.
                SQLStr = @"
Select Distinct 
Aktivitet As Activity, IsNull(ActivityDepartmentNumber , '') As ActivityDepartmentNumber , IsNull(AktivitetsID, '') As ActivityID, IsNull(ActivityDisplayName, '') As ActivityDisplayName, IsNull(Kort_Betegnelse, '') As Activity_ShortDescription, IsNull(ActivityDescription, '') As ActivityDescription 
, Convert(datetime, IsNull(Aktiviteter_StartDato, '01-01-1900'), 105) As Activity_StartDate, Convert(datetime, IsNull(Aktiviteter_SlutDato, '01-01-1900'), 105) As Activity_EndDate 
From Students 
Where 
(IsNull(Aktivitet, '') <> '') 
";

                // Here the only filter is membership in Table_Aktivitet. No end-date test is
                // added.
                if (Activities.OnlyActiveActivities)
                {
                    SQLStr += @" And (AKTIVITET In (select Aktivitet From Table_Aktivitet)) 
";
                }

                // Applies only when AllActivities is false and a list is given. Each name becomes
                // an @Activity placeholder.
                if (!Activities.AllActivities && Activities.Activities != null)
                {
                    SQLStr += @" And (Aktivitet In (
";
                    int ParameterIndex = 0;
                    foreach (string Activity in Activities.Activities)
                    {
                        SQLStr += " @Activity" + ParameterIndex + ", ";
                        SQLParameters.Add(new SqlParameter("@Activity" + ParameterIndex, Activity));
                        ParameterIndex++;
                    }
                    //Remove last commaseperator
                    SQLStr = SQLStr.Substring(0, SQLStr.Length - 2);
                    SQLStr += @"
)) 
";
                }

                // Sorting by Aktivitet lets the reader keep the first row of each activity and
                // skip the rest by comparing with the previous row.
                SQLStr += @" Order By Aktivitet 
";

                SqlCommand myCommand = new SqlCommand(SQLStr, LocalSQLDBConnection);
                myCommand.CommandTimeout = userManagement.CommandTimeOut;
                myCommand.Parameters.AddRange(SQLParameters.ToArray());

                myReader = myCommand.ExecuteReader();

            }
            catch (Exception exc)
            {
                //-----------------
                // Log Error Message
                //-----------------

                objEventLog.WriteEntry(
                    "(" + Context.Request.Url.AbsolutePath
                    + ")(" + userManagement.GetActualAsyncMethodName()
                    + ") SQL Error.\r\n" +
                    exc.Message + "\r\n" + SQLStr,
                    EventLogEntryType.Error);

                LocalSQLDBConnection.Close();

                //-----------------
                // Set Error Codes
                //-----------------

                ActivitiesInfoRet.ErrCode = SQLSelectErrorCode;
                ActivitiesInfoRet.ErrorMessage = exc.Message;

                return ActivitiesInfoRet;
            }

            //-----------------
            // Read Data and Fill in Classes
            //-----------------

            try
            {
                string Activity = "";
                string ActivityCheck = "";
                Activity NewActivity = null;

                while (myReader.Read())
                {
                    Activity = "";

                    Activity = Convert.ToString(myReader["Activity"]);

                    //-----------------
                    // New Activity
                    //---------------

                    if (Activity != ActivityCheck)
                    {

                        // Adds the finished activity before starting the next one. Skipped on the
                        // first row.
                        if (!String.IsNullOrEmpty(ActivityCheck))
                        {
                            ActivitiesInfoRet.Activities.Add(NewActivity);
                        }

                        NewActivity = new Activity();

                        NewActivity.ActivityField = Activity;
                        NewActivity.ActivityDisplayName = Convert.ToString(myReader["ActivityDisplayName"]);
                        NewActivity.ActivityDescription = Convert.ToString(myReader["ActivityDescription"]);
                        NewActivity.Activity_ShortDescription = Convert.ToString(myReader["Activity_ShortDescription"]);
                        NewActivity.ActivityDepartmentNumber = Convert.ToString(myReader["ActivityDepartmentNumber"]);
                        // Dates come from the first row only. Later rows of the same activity are
                        // skipped, so their dates are not merged.
                        NewActivity.Activity_StartDate = Convert.ToDateTime(myReader["Activity_StartDate"]);
                        NewActivity.Activity_EndDate = Convert.ToDateTime(myReader["Activity_EndDate"]);

                        ActivityCheck = Activity;
                    }
                }

                // Adds the last activity after the loop. Nothing is added when there were no rows.
                if (!String.IsNullOrEmpty(ActivityCheck))
                {
                    ActivitiesInfoRet.Activities.Add(NewActivity);
                }
            }
            catch (Exception exc)
            {
                // On a read error, the activities completed so far stay in the result.
                objEventLog.WriteEntry("(" + Context.Request.Url.AbsolutePath + ")(" + userManagement.GetActualAsyncMethodName() + ").\r\n" + exc.Message + "\r\n" + SQLStr, System.Diagnostics.EventLogEntryType.Error);
                ActivitiesInfoRet.ErrCode = ReadSQLResultErrorCode;
                ActivitiesInfoRet.ErrorMessage = exc.Message;
            }

            myReader.Close();
            LocalSQLDBConnection.Close();

            return ActivitiesInfoRet;
        }
        #endregion

        #endregion
    }
}
