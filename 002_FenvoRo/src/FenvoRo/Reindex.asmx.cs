/*
 * Exposes an ASMX web service that checks credentials and returns one customer's students and
 * employees, built from rows of the Students table joined with Reindex configuration.
 * RetrieveStudentsNewest decrypts the caller's credentials with Hash and validates them through
 * Global_asax, which also hands back an open SqlConnection. It then runs RetrieveData
 * synchronously on that connection and closes it afterwards. RetrieveData runs one query and folds
 * consecutive rows that share a user name and user type into a single Student or Employee,
 * collecting each student's activities. GetReindexMailAlias is called during that read and depends
 * on localUserManagement, which RetrieveData sets up before querying.
 */
using ELDANOR;
using ELDANOR.Common;
using ELDANOR.Data.Utilities;
using System;
using System.Collections.Generic;
using System.Web.Services;
using MailSenderModule;
using Microsoft.Data.SqlClient;
using System.Security.Cryptography;
using System.Web;

using ELDANOR.Data.XmlConversionModels;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Text.Json;

namespace FenvoRo
{
    /// <summary>
    /// Summary description for Reindex
    /// </summary>
    [WebService(Namespace = "http://Reindex.dallefen.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class Reindex : System.Web.Services.WebService
    {
        /// <summary>
        /// Key given to PasswordCrypto.Decrypt for incoming credentials and to
        /// Global_asax.CheckADLogin.
        /// </summary>
        readonly string Hash = "REINDEX_HASH_PLACEHOLDER";
        /// <summary>
        /// Set as UserResult.ErrCode by RetrieveData when the query throws a SqlException.
        /// </summary>
        readonly int SQLSelectErrorCode = 7;
        /// <summary>
        /// Set as UserResult.ErrCode by RetrieveData for any other exception while querying or
        /// reading rows.
        /// </summary>
        readonly int ReadSQLResultErrorCode = 8;
        /// <summary>
        /// Module type passed to both credential checks in this service.
        /// </summary>
        readonly int ModuleType = 2;
        /// <summary>
        /// Created on first use by RetrieveData and reused for later calls on the same instance;
        /// GetReindexMailAlias needs it to be set already.
        /// </summary>
        UserManagement.UserManagement localUserManagement;

        /// <summary>
        /// Delegates the whole check to Global_asax.CheckADLogin with Hash and ModuleType and
        /// returns its string. A UMSException becomes its message as the return value, so success
        /// and failure both reach the caller as a string; other exceptions propagate.
        /// </summary>
        [WebMethod]
        public string CheckUserAndPassword(string WebServiceUser, string WebServicePassword, string UserLogin, string UserPassword)
        {
            string Result;

            try
            {
                //Check if WebServiceUser and WebServicePassword is correct.
                Result = Global_asax.CheckADLogin(Hash, WebServiceUser, WebServicePassword, UserLogin, UserPassword, ModuleType);
            }
            catch (UMSException f)
            {
                return f.Message;
            }

            return Result;
        }

        /// <summary>
        /// Returns the customer's students and employees, or a UserResult whose ErrCode and
        /// ErrorMessage describe why the credentials were rejected or the read failed.
        /// </summary>
        [WebMethod]
        public UserResult RetrieveStudentsNewest(string WebServiceUser, string WebServicePassword, int CustomerID)
        {
            SqlConnection LocalSQLDBConnection = null;

            UserResult UserResult = new UserResult();
            // The encrypted form is kept so the error log can show both what was sent and what it
            // decrypted to.
            string LocalWebServiceUser = WebServiceUser;
            // Both credentials arrive encrypted with Hash and are decrypted in place before
            // validation.
            WebServiceUser = PasswordCrypto.Decrypt(WebServiceUser, Hash);
            WebServicePassword = PasswordCrypto.Decrypt(WebServicePassword, Hash);
            int CustomerIDFromDB = 0;



            //Check if WebServiceUser and WebSrvicePassword is correct.
            Global_asax.CheckUserAndPassword(
              WebServiceUser, WebServicePassword, null, null
            , ModuleType
            , out UserResult.ErrorMessage, out UserResult.ErrCode, out LocalSQLDBConnection, out CustomerIDFromDB);

            // A nonzero ErrCode means the check failed. The result already carries the check's
            // message, and the connection is closed only if the check opened one.
            if (UserResult.ErrCode != 0)
            {

                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") Error." +
                  "\r\nUsername = " + LocalWebServiceUser +
                  "\r\nDecrypted Username = " + WebServiceUser,
                  System.Diagnostics.EventLogEntryType.Error);
                if (LocalSQLDBConnection != null) { LocalSQLDBConnection.Close(); }
                return UserResult;
            }

            Global_asax.objEventLog.WriteEntry("Webservice Called (" + Global_asax.userManagement.GetActualAsyncMethodName() + ").\r\n" + Convert.ToString(DateTime.Now), System.Diagnostics.EventLogEntryType.Information);

            // The finally closes the connection whether or not reading succeeds. RetrieveData may
            // already have closed it after a SqlException, and closing a closed SqlConnection has
            // no effect.
            try
            {
                // Task.Run with GetAwaiter().GetResult() blocks this request until RetrieveData
                // completes and rethrows any exception unwrapped. RetrieveData catches its own
                // exceptions, so read failures normally come back as ErrCode 7 or 8.
                UserResult = Task.Run(async () =>
                {
                    return await RetrieveData(LocalSQLDBConnection, CustomerID);
                }).GetAwaiter().GetResult();
            }
            finally
            {
                //Close SQL connection
                LocalSQLDBConnection.Close();
            }

            return UserResult;
        }

        /// <summary>
        /// Return type of the web method, serialized from its public fields. Defaults let an error
        /// result still serialize with empty lists and an empty message.
        /// </summary>
        public class UserResult
        {
            public int ErrCode = 0;
            public string ErrorMessage = "";
            public List<Student> Students = new List<Student>();
            public List<Employee> Employees = new List<Employee>();
        }

        /// <summary>
        /// One student, built from all consecutive rows with the same user name and the student
        /// user type.
        /// </summary>
        public class Student
        {
            public string UserName = "";
            public string SSN = "";
            public string GivenName = "";
            public string SurName = "";
            public string UNILogin = "";
            public string HomeGroup = "";
            public string Tag = "";
            public string Email = "";
            public string Address = "";
            public string Place = "";
            public string PostalCode = "";
            public string City = "";
            public string MobilePhone = "";
            public string Afdeling = "";

            /// <summary>
            /// Holds one entry each time the activity code changes between consecutive rows of this
            /// student.
            /// </summary>
            public List<activity> Activities = new List<activity>();
        }

        /// <summary>
        /// Same personal fields as Student, but without HomeGroup or activities.
        /// </summary>
        public class Employee
        {
            public string UserName = "";
            public string SSN = "";
            public string GivenName = "";
            public string SurName = "";
            public string UNILogin = "";
            public string Tag = "";
            public string Email = "";
            public string Address = "";
            public string Place = "";
            public string PostalCode = "";
            public string City = "";
            public string MobilePhone = "";
            public string Afdeling = "";
        }

        /// <summary>
        /// One activity of a student. The dates come from the query, which fills in defaults when
        /// the source dates are null.
        /// </summary>
        public class activity
        {
            public DateTime StartDate;
            public DateTime EndDate;
            public string Activity = "";
            public string DisplayName = "";
            public string ShortDescription = "";
            public string Description = "";
        }

        /// <summary>
        /// Builds and runs the query for CustomerID, then folds the ordered rows into Result.
        /// Errors are logged and returned through ErrCode and ErrorMessage rather than thrown.
        /// Records added before a failure stay in the result.
        /// </summary>
        public async Task<UserResult> RetrieveData(SqlConnection LocalSQLDBConnection, int CustomerID)
        {

            UserResult Result = new UserResult();

            //Check if the UNISyncSaved table exist in the SQL database.
            bool checkUNISyncsavedExsist = await Global_asax.DoesTableExist("UNISyncSaved", LocalSQLDBConnection);

            // The instance is needed later by GetReindexMailAlias while rows are read.
            if (localUserManagement == null)
            {
                localUserManagement = await Global_asax.GetUserManagementInstance("ReIndex");
            }



            // Email type 0 yields StudieNr plus the domain, type 2 the private mail, and type 1
            // the literal '1', which is resolved later in C#. When UNISyncSaved exists, a UserId
            // found through a CPR match overrides StudieNr as UNI_Login. Null start dates become
            // today's date written dd-MM-yyyy, and null end dates become 01-01-3000; style 105
            // parses both as dd-mm-yyyy. The activity filter from UsersOnActivityStr has its
            // ConfigurationTable prefix removed. The ORDER BY keeps each user's rows adjacent,
            // which the fold below relies on.
            string SQLstr = $@"
Select DISTINCT IsNull(Students.CPR, '') As SSN
, Students.fornavne As GivenName
, IsNull(Students.efternavn, '') As LastName
, ISNULL(Students.adresse, '') As Address
, ISNULL(Students.postnummer, '') As PostalCode
, ISNULL(Students.city, '') As 'City', IsNull(Sted, '') As Place
, ISNULL(Students.HomeGroupName, '') As HomeGroup
, IsNull(Students.MobilePhone, '') As MobilePhone
, (Case When TempTable.emailtype='0' Then Students.StudieNr + ReindexMailDomain
When TempTable.emailtype = '1' Then '1'
When TempTable.emailtype = '2' Then ISNULL(Students.PrivateMail, '')
End) As 'Email'
, IsNull(Students.Aktivitet, '') As Activity
, IsNull(Students.KORT_BETEGNELSE, '') As ShortDescrip
, IsNull(Students.ActivityDisplayName, '') As ActivityDisplayName, IsNull(ActivityDescription, '') As ActivityDescription
{(checkUNISyncsavedExsist ? ", Case When ISNULL(UNISyncSaved.UserId, '') <> '' Then UNISyncSaved.UserId Else ISNULL(Students.StudieNr, '') end As UNI_Login" : ", ISNULL(Students.StudieNr, '') As UNI_Login")}
, ISNULL(Students.StudieNr, '') As UserName
, IsNull(Students.AfdelingsNavn, '') As Afdeling
, Students.UserTypes_ID
, TempTable.TAG
, TempTable.Reindex_ID As reindex_ID
, TempTable.ReindexMailAlias As ReindexMailAlias
, TempTable.ReindexMailDomain As ReindexMailDomain
, Convert(datetime2, IsNull(Aktiviteter_StartDato, '{DateTime.Today:dd-MM-yyyy}'), 105) As StartDate
, Convert(datetime2, Isnull(Aktiviteter_SlutDato, '01-01-3000'), 105) As EndDate
From Students
{(checkUNISyncsavedExsist ? "Left Outer Join UNISyncSaved on Students.CPR = UNISyncSaved.CivilRegistrationNumber" : "")}
, (
Select Distinct StudieNr
, Reindex.EmailType, Reindex.TAG, Reindex.ReindexMailAlias, Reindex.ReindexMailDomain
, ConfigurationTable.Reindex_ID, ConfigurationTable.ActivitySettings_ID
From Students
Join Configurationtable On (Students.TemplateNumber = ConfigurationTable.Number)
Join Reindex On (Configurationtable.Reindex_ID = Reindex.ID)
Where
(Reindex.CustomerID = {CustomerID})
) As TempTable
Where
(Students.Aktivitet Is Not Null)
And (TempTable.StudieNr = Students.StudieNr)
{Regex.Replace(Global_asax.userManagement.UsersOnActivityStr, "ConfigurationTable.", "", RegexOptions.IgnoreCase)}
Order by SSN, UserName, UserTypes_ID, Activity, Tag
";

            try
            {
                SqlCommand SQLCommand = new SqlCommand(SQLstr, LocalSQLDBConnection);
                // Uses the shared timeout because the query can scan the whole Students table.
                SQLCommand.CommandTimeout = Global_asax.userManagement.CommandTimeOut;
                SqlDataReader objSQLData = await SQLCommand.ExecuteReaderAsync();

                // The last user name and type identify the record being built, Employee or Student
                // holds that record until a new key appears, and LocalActivity is the last
                // activity code added to it.
                string LocalUserName = "";
                string LocalLastUserName = "";
                UserTypes LocalLastUserType = UserTypes.Employees;
                UserTypes LocalUserType = UserTypes.Employees;
                string LocalActivity = "";
                Employee Employee = null;
                Student Student = null;

                string Email = "";
                string UserActivity = "";
                while (objSQLData.Read())
                {
                    LocalUserName = Convert.ToString(objSQLData["UserName"]);
                    UserActivity = Convert.ToString(objSQLData["HomeGroup"]);
                    // A row opens a new record when its non-empty user name differs from the
                    // previous one, or repeats it with a different user type. Rows with an empty
                    // user name never open a record.
                    LocalUserType = (UserTypes)objSQLData["UserTypes_ID"];

                    //New Student
                    if (((LocalUserName != LocalLastUserName) && !string.IsNullOrEmpty(LocalUserName)) || ((LocalUserName == LocalLastUserName) && (LocalLastUserType != LocalUserType) && !string.IsNullOrEmpty(LocalUserName)))
                    {
                        // The previous record is stored first. For example, rows (s1, Students,
                        // A), (s1, Students, A), (s1, Students, B), (e1, Employees) produce
                        // student s1 with activities A and B, added to Result when the e1 row
                        // arrives.
                        if (!string.IsNullOrEmpty(LocalLastUserName))
                        {
                            switch (LocalLastUserType)
                            {
                                case UserTypes.Employees:
                                    Result.Employees.Add(Employee);
                                    break;
                                case UserTypes.Students:
                                    //Else if Homegroup is not defined then use activity.
                                    if (string.IsNullOrEmpty(Student.HomeGroup) && !string.IsNullOrEmpty(LocalActivity)) { Student.HomeGroup = LocalActivity; }
                                    Result.Students.Add(Student);
                                    break;
                            }
                        }

                        //Email is 0 is = case sensitive username@domain.
                        //Email is 1 is fetched from another column and use system domain name.
                        //Email is 2 is private email.

                        if (objSQLData["Email"].ToString() == "1")
                        {
                            // For type 1 the alias is looked up per user name and joined with the
                            // domain column. Types 0 and 2 already come complete from the query.
                            // Only the first row of a record supplies the email.
                            Email = GetReindexMailAlias(Convert.ToString(objSQLData["UserName"]), Convert.ToString(objSQLData["reindexMailAlias"])) + objSQLData["ReindexMailDomain"].ToString();
                        }
                        else
                        {
                            Email = Convert.ToString(objSQLData["Email"]);
                        }

                        // Only identity fields are filled here. Address, phone, department and
                        // home group are filled by the steps below, from this row or from later
                        // rows of the same record.
                        switch (LocalUserType)
                        {
                            case UserTypes.Employees:
                                Employee = new Employee
                                {
                                    SSN = Convert.ToString(objSQLData["SSN"]),
                                    GivenName = Convert.ToString(objSQLData["GivenName"]),
                                    SurName = Convert.ToString(objSQLData["LastName"]),
                                    UNILogin = Convert.ToString(objSQLData["UNI_Login"]),
                                    Tag = Convert.ToString(objSQLData["Tag"]),
                                    Email = Email
                                };
                                break;
                            case UserTypes.Students:
                                Student = new Student
                                {
                                    UserName = LocalUserName,
                                    SSN = Convert.ToString(objSQLData["SSN"]),
                                    GivenName = Convert.ToString(objSQLData["GivenName"]),
                                    SurName = Convert.ToString(objSQLData["LastName"]),
                                    UNILogin = Convert.ToString(objSQLData["UNI_Login"]),
                                    Tag = Convert.ToString(objSQLData["Tag"]),
                                    Email = Email

                                };
                                break;
                        }

                        // Resetting here ensures the new record's first activity is always added,
                        // even if it matches the previous user's last one.
                        LocalActivity = "";
                        LocalLastUserName = LocalUserName;
                        LocalLastUserType = LocalUserType;

                    }

                    // The first non-empty HomeGroup among a student's rows wins; later values are
                    // ignored.
                    if (!string.IsNullOrEmpty(UserActivity) && (LocalLastUserType != UserTypes.Employees) && (LocalLastUserType == UserTypes.Students) && string.IsNullOrEmpty(Student.HomeGroup))
                    {
                        Student.HomeGroup = UserActivity;
                    }

                    //Get address informations (From Activity).
                    if (objSQLData["Address"].ToString() != "")
                    {
                        // The first row with a non-empty address supplies all four address fields
                        // together, so they always come from the same row.
                        switch (LocalLastUserType)
                        {
                            case UserTypes.Employees:
                                if (string.IsNullOrEmpty(Employee.Address))
                                {
                                    Employee.Address = Convert.ToString(objSQLData["Address"]);
                                    Employee.Place = Convert.ToString(objSQLData["Place"]);
                                    Employee.PostalCode = Convert.ToString(objSQLData["PostalCode"]);
                                    Employee.City = Convert.ToString(objSQLData["City"]);
                                }
                                break;
                            case UserTypes.Students:
                                if (string.IsNullOrEmpty(Student.Address))
                                {
                                    Student.Address = Convert.ToString(objSQLData["Address"]);
                                    Student.Place = Convert.ToString(objSQLData["Place"]);
                                    Student.PostalCode = Convert.ToString(objSQLData["PostalCode"]);
                                    Student.City = Convert.ToString(objSQLData["City"]);
                                }
                                break;
                        }
                    }

                    //Cellpone.
                    if (objSQLData["MobilePhone"].ToString() != "")
                    {
                        // Phone and department, below, also keep the first non-empty value seen
                        // for the record.
                        switch (LocalLastUserType)
                        {
                            case UserTypes.Employees:
                                if (string.IsNullOrEmpty(Employee.MobilePhone))
                                {
                                    Employee.MobilePhone = Convert.ToString(objSQLData["MobilePhone"]);
                                }
                                break;
                            case UserTypes.Students:
                                if (string.IsNullOrEmpty(Student.MobilePhone))
                                {
                                    Student.MobilePhone = Convert.ToString(objSQLData["MobilePhone"]);
                                }
                                break;
                        }
                    }

                    //Afdeling.
                    if (objSQLData["Afdeling"].ToString() != "")
                    {
                        switch (LocalLastUserType)
                        {
                            case UserTypes.Employees:
                                if (string.IsNullOrEmpty(Employee.Afdeling))
                                {
                                    Employee.Afdeling = Convert.ToString(objSQLData["Afdeling"]);
                                }
                                break;
                            case UserTypes.Students:
                                if (string.IsNullOrEmpty(Student.Afdeling))
                                {
                                    Student.Afdeling = Convert.ToString(objSQLData["Afdeling"]);
                                }
                                break;
                        }
                    }



                    //Get activities.
                    if ((objSQLData["Activity"].ToString() != LocalActivity) && (objSQLData["Activity"].ToString() != "") && (LocalLastUserType != UserTypes.Employees))
                    {
                        // An activity is added only when its code differs from the last one added.
                        // Since rows are sorted by Activity within each user, repeats caused by
                        // several Tag rows collapse: A, A, B gives A, B. Employees never collect
                        // activities.
                        activity activity = new activity
                        {
                            Activity = Convert.ToString(objSQLData["Activity"]),
                            DisplayName = Convert.ToString(objSQLData["ActivityDisplayName"]),
                            Description = Convert.ToString(objSQLData["ActivityDescription"]),
                            ShortDescription = Convert.ToString(objSQLData["ShortDescrip"]),
                            StartDate = Convert.ToDateTime(objSQLData["StartDate"]),
                            EndDate = Convert.ToDateTime(objSQLData["EndDate"]),

                        };

                        Student.Activities.Add(activity);
                        // Remembered so the next row with the same code is skipped.
                        LocalActivity = Convert.ToString(objSQLData["Activity"]);
                    }
                }
                // The reader must be closed before the connection is reused for anything else.
                objSQLData.Close();

                //Write the last row.
                if (!string.IsNullOrEmpty(LocalLastUserName))
                {
                    // Stores the record still open after the final row, applying the same
                    // HomeGroup fallback as the flush inside the loop.
                    switch (LocalUserType)
                    {
                        case UserTypes.Employees:
                            Result.Employees.Add(Employee);
                            break;
                        case UserTypes.Students:
                            //Else if Homegroup is not defined then use activity.
                            if (string.IsNullOrEmpty(Student.HomeGroup) && !string.IsNullOrEmpty(LocalActivity)) { Student.HomeGroup = LocalActivity; }
                            Result.Students.Add(Student);
                            break;
                    }
                }


            }
            catch (SqlException sqlEx)
            {
                // The log entry includes the full SQL text so the failing statement can be
                // inspected.
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current?.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") Webservice make Student data for Reindex.\r\n"
                  + string.Join("\r\n", new object[] { sqlEx }) + "\r\n" + SQLstr, System.Diagnostics.EventLogEntryType.Error);
                LocalSQLDBConnection.Close();
                Result.ErrCode = SQLSelectErrorCode;
                Result.ErrorMessage = sqlEx.Message;
            }
            catch (Exception ex)
            {
                // Covers failures such as conversion errors or a missing column while reading
                // rows.
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current?.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName() + ").\r\n"
                  + string.Join("\r\n", new object[] { ex }) + "\r\n" + SQLstr, System.Diagnostics.EventLogEntryType.Error);
                Result.ErrCode = ReadSQLResultErrorCode;
                Result.ErrorMessage = ex.Message;
            }
            return Result;
        }

        /// <summary>
        /// Blocks on the asynchronous lookup of the alias value for UserName. It needs
        /// localUserManagement, which RetrieveData creates before reading any rows.
        /// </summary>
        public string GetReindexMailAlias(string UserName, string ReindexMailAlias)
        {
            return Task.Run(async () =>
            {
                return await localUserManagement.GetValueFromStudentsTable(UserName, ReindexMailAlias);
            }).GetAwaiter().GetResult();
        }

    }
}
