/*
 * Serves an ASMX web method that decrypts the caller's user name and password with the Hash key
 * and checks them through Global_asax.CheckUserAndPassword, which also hands back the SQL
 * connection. It then returns the students and employees whose BibliomatikSettings TAG matches any
 * of the requested tags. One query joins Students, configurationtable and BibliomatikSettings and
 * is ordered by user name, so the reader loop can fold consecutive rows for one user into a single
 * Employee or Student. GetMailAlias runs on that same connection, once per user, when the email
 * type asks for an alias column. Failures come back in ErrCode and ErrorMessage rather than as
 * exceptions, and each failure branch writes an event log entry.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Web;
using System.Web.Http;
using System.Web.Services;
using UMS.API;
using ELDANOR.Common;
using ELDANOR.Data.Utilities;
using FenvoRo;

namespace FenvoRo
{
    /// <summary>
    /// The data contracts are nested public classes with field initialisers, so their strings start
    /// empty and their lists start as empty lists rather than null.
    /// </summary>
    [WebService(Namespace = "http://Bibliomatik.dallefen.dk/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class Bibliomatik : WebService
    {
        /// <summary>
        /// Key given to PasswordCrypto.Decrypt for both the incoming user name and the password.
        /// </summary>
        readonly string Hash = "YOUR_DECRYPTION_KEY";

        /// <summary>
        /// Put into ErrCode when building or executing the select throws.
        /// </summary>
        readonly int SQLSelectErrorCode = 7;
        /// <summary>
        /// Put into ErrCode when an exception is raised while reading rows or assembling users.
        /// </summary>
        readonly int ReadSQLResultErrorCode = 8;

        /// <summary>
        /// Passed to CheckUserAndPassword as the module type for this service.
        /// </summary>
        readonly int ModuleType = 5;

        /// <summary>
        /// Result of RetrieveUsers. ErrCode stays 0 on success; otherwise it holds the code from
        /// CheckUserAndPassword or one of the two SQL codes, with the message alongside.
        /// </summary>
        public class Users
        {
            public int ErrCode = 0;
            public string ErrorMessage = "";
            public List<Student> Students = new List<Student>();
            public List<Employee> Employees = new List<Employee>();
        }

        public class AdministrativeSystem
        {
            public string IDFromAdministrativeSystem = "";
            public string FromAdminSystem = "";
            public string AlternativID = "";

        }

        public class address
        {
            public string AddressF = "";
            public string Place = "";
            public string PostalCode = "";
            public string City = "";
        }

        public class phoneNumber
        {
            public string PhoneNumber = "";
        }

        public class mobilePhone
        {
            public string MobilePhone = "";
        }

        public class workMail
        {
            public string WorkMail = "";
        }

        public class privateMail
        {
            public string PrivateMail = "";
        }

        /// <summary>
        /// Carries the same error fields as Users but holds employees only.
        /// </summary>
        public class EmployeeResult
        {
            public int ErrCode = 0;
            public string ErrorMessage = "";
            public List<Employee> Employees = new List<Employee>();
        }

        /// <summary>
        /// Built from the first row of a user. BirthDay holds a dd-MM-yyyy string, and the address
        /// and phone fields are filled from the first row of that user where they are non-empty.
        /// </summary>
        public class Employee
        {
            public string UserName = "";
            public string SSN = "";
            public string GivenName = "";
            public string SurName = "";

            public string BirthDay = "";
            public string UniLogin = "";
            public int Age = 0;

            public string Email = "";
            public string Tag = "";

            public string Address = "";
            public string Place = "";
            public string PostalCode = "";
            public string City = "";
            public string PhoneNumber = "";
            public string MobilePhone = "";
        }

        /// <summary>
        /// Carries the same error fields as Users but holds students only.
        /// </summary>
        public class StudentResult
        {
            public int ErrCode = 0;
            public string ErrorMessage = "";
            public List<Student> Students = new List<Student>();
        }

        /// <summary>
        /// Homegroup falls back to the user's last activity when no row supplies one. Activities
        /// keep row order, with consecutive repeats dropped.
        /// </summary>
        public class Student
        {
            public string UserName = "";
            public string SSN = "";
            public string GivenName = "";
            public string SurName = "";
            public string UNILogin = "";
            public string BirthDay = "";
            public int Age = 0;

            public string Email = "";
            public string Tag = "";
            public string Homegroup = "";

            public string Address = "";
            public string Place = "";
            public string PostalCode = "";
            public string City = "";
            public string PhoneNumber = "";
            public string MobilePhone = "";

            public List<activity> Activities = new List<activity>();
        }

        public class Department
        {
            public string DepartmentCode = "";

        }

        public class activity
        {
            public string Activity = "";
        }

        /// <summary>
        /// The DateTime fields have no initialiser, so they default to DateTime.MinValue.
        /// </summary>
        public class Education
        {
            public string EducationCode = "";
            public string EducationName = "";
            public string DepartmentCode = "";
            public string DepartmentName = "";

            public System.DateTime EnrollmentDate;
            public System.DateTime EndDate;

            public string HomeGroup = "";

            public System.DateTime StudyStart_Department;
            public System.DateTime StudyStart_Education;
        }

        public class Guardian
        {
            /// <summary>
            /// Defaults to false when not set.
            /// </summary>
            public bool UseGuardian;
            public string SSN = "";
            public string Title = "";
            public string Name = "";
            public string SurName = "";
            public string PhoneNumber = "";
        }

        /// <summary>
        /// Returns every matching user for the given tags. Students and employees are told apart by
        /// UserTypes_ID and go into separate lists.
        /// </summary>
        [WebMethod]
        public Users RetrieveUsers(string UserName, string Password, string[] TAGs)
        {
            Users Users = null;

            SqlConnection LocalSQLDBConnection = new SqlConnection();
            string SQLLocal = "";

            Users = new Users();

            // Kept so the failure log can show the user name as received next to its decrypted
            // form.
            string OldUserName = UserName;
            UserName = PasswordCrypto.Decrypt(UserName, Hash);
            Password = PasswordCrypto.Decrypt(Password, Hash);

            int ItemsCount = 0;
            // Supplies ErrorMessage, ErrCode and the connection that both the main query and
            // GetMailAlias use.
            Global_asax.CheckUserAndPassword(
                UserName,
                Password,
                null,
                null,
                ModuleType,
                out Users.ErrorMessage,
                out Users.ErrCode,
                out LocalSQLDBConnection,
                out ItemsCount);

            // A non-zero code means the check failed. The result goes back with that code and
            // empty lists, and no query runs.
            if (Users.ErrCode != 0)
            {
                Global_asax.objEventLog.WriteEntry(
                        "(" + HttpContext.Current.Request.Url.AbsolutePath + ")" +
                        "(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") " +
                        "Error.\r\n" +
                        "Username = " + OldUserName + "\r\n" +
                        "Decrypted Username = " + UserName
                        , EventLogEntryType.Error);
                return Users;
            }

            SqlDataReader objSQLReader;
            try
            {
                // Builds one row per user and tag combination; rows for the same user must come
                // out adjacent, which the Order by Username at the end guarantees.
                SQLLocal = "Select DISTINCT IsNull(Students.cpr, '') As 'SSN' \r\n";
                SQLLocal += " , StudieNr As UserName \r\n";
                SQLLocal += " , students.UserTypes_ID \r\n";
                SQLLocal += " , AdminSystem, IsNull(IDFromAdministrativeSystem, '') As IDFromAdministrativeSystem \r\n";
                SQLLocal += ", students.fornavne As 'GivenName' \r\n";
                SQLLocal += ", IsNull(students.efternavn, '') As LastName \r\n";
                SQLLocal += ", IsNull(students.Aktivitet, '') As Activity \r\n";
                SQLLocal += ", ISNULL(students.HomeGroupName, '') As HomeGroup \r\n";
                // Birthday is read as two-digit day, month and year. The century is 19 when the
                // two-digit year is at or above the current two-digit year, otherwise 20. The
                // result is converted with style 105 (dd-mm-yyyy).
                SQLLocal += ", Convert(Date, (Left(Students.Birthday, 2) + '-' + Substring(Students.Birthday, 3, 2) + '-' + Case When Cast(Right(Students.Birthday, 2) As Int) >= Right(Year(GetDate()), 2) Then '19' Else '20' End + Right(Students.Birthday, 2)), 105) As Birthday \r\n";
                SQLLocal += ", IsNull(students.Age, 0) As Age \r\n";
                SQLLocal += ", BibliomatikSettings.TAG \r\n";
                // Type 0 builds the address from the study number plus MailDomain. Type 1 yields
                // the marker '1', which the reader loop replaces via GetMailAlias. Type 2 uses the
                // private mail.
                SQLLocal += ", Case \r\n";
                SQLLocal += "     When emailtype = '0' Then Students.STUDIENR + MailDomain \r\n";
                SQLLocal += "     When emailtype = '1' Then '1' \r\n";
                SQLLocal += "     When emailtype = '2' Then ISNULL(Students.PrivateMail,'') \r\n";
                SQLLocal += " End As 'Email' \r\n";
                SQLLocal += ", TAG \r\n";
                SQLLocal += ", BibliomatikSettings_ID \r\n";
                SQLLocal += ", MailAlias \r\n";
                SQLLocal += ", MailDomain \r\n";
                SQLLocal += " , IsNull(AlternativID, '') As AlternativID \r\n";
                SQLLocal += " , IsNull(MobilePhone, '') As MobilePhone, IsNull(PhoneNumber, '') As PhoneNumber \r\n";
                SQLLocal += " , IsNull(Adresse, '') As Address, IsNull(Sted, '') As Place, IsNull(PostNummer, '') As PostalCode, IsNull(City, '') As City \r\n";
                SQLLocal += " , IsNull(UNILogin, '') As UNILogin \r\n";
                SQLLocal += " , Convert(datetime, IsNull(StartDato, '01-01-1900'), 105) As StartDate, Convert(datetime, IsNull(SlutDato, '01-01-1900'), 105) As EndDate \r\n";
                SQLLocal += "From Students, configurationtable, BibliomatikSettings \r\n";
                SQLLocal += "Where  \r\n";
                SQLLocal += " (students.Template = ConfigurationTable.Template) \r\n";
                SQLLocal += " And (configurationtable.BibliomatikSettings_ID = BibliomatikSettings.ID) \r\n";
                SQLLocal += " And ( \r\n";
                // Adds one parameterised comparison per tag. For two tags this reads
                // (BibliomatikSettings.TAG = @Tag0) Or (BibliomatikSettings.TAG = @Tag1).
                int TagIndex = 0;
                foreach (string TAG in TAGs)
                {
                    SQLLocal += " (BibliomatikSettings.TAG = @Tag" + TagIndex + ") Or \r\n";
                    TagIndex++;
                }
                // Cuts the last five characters, "Or" plus its trailing space and line break, from
                // the final comparison. With an empty TAGs array it instead cuts into " And ( ",
                // so execution fails and the catch below returns SQLSelectErrorCode.
                SQLLocal = SQLLocal.Substring(0, SQLLocal.Length - 5) + "\r\n";
                SQLLocal += " ) \r\n";
                SQLLocal += " And (CPR Is Not Null) \r\n";
                SQLLocal += "Order by Username \r\n";

                // The timeout comes from the shared user management setting.
                SqlCommand objSQLCommand = new SqlCommand(SQLLocal, LocalSQLDBConnection)
                {
                    CommandTimeout = Global_asax.userManagement.CommandTimeOut
                };
                // Parameter names match the @TagN placeholders by index; a null tag is sent as an
                // empty string.
                for (int i = 0; i < TAGs.Length; i++)
                    objSQLCommand.Parameters.AddWithValue("@Tag" + i, (object)TAGs[i] ?? "");
                objSQLReader = objSQLCommand.ExecuteReader();
            }
            catch (Exception Ex)
            {
                // Logs the failing SQL text with the message and closes the connection before
                // returning; the lists stay empty.
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")" +
                    "(" + Global_asax.userManagement.GetActualAsyncMethodName() + ") " +
                    "SQL Error.\r\n" + Ex.Message + "\r\n" + SQLLocal, EventLogEntryType.Error);
                LocalSQLDBConnection.Close();
                Users.ErrCode = SQLSelectErrorCode;
                Users.ErrorMessage = Ex.Message;
                return Users;
            }

            try
            {
                // The Old* variables describe the user currently being assembled; the New*
                // variables describe the row just read.
                string NewUserName = "";
                string OldUserName_Local = "";

                string OldActivity = "";
                string NewActivity = "";

                string NewEmail = "";

                string Address = "";
                string PhoneNumber = "";
                string MobilePhone = "";

                UserTypes OldUserTypeID = UserTypes.Employees,
                    NewUserTypeID = UserTypes.Employees;

                string NewHomegroup = "";

                Employee Employee = null;
                Student Student = null;

                while (objSQLReader.Read())
                {
                    // Per-row values are reset so nothing carries over from the previous row.
                    NewUserName = "";
                    NewEmail = "";
                    Address = "";
                    PhoneNumber = "";
                    MobilePhone = "";
                    NewUserTypeID = UserTypes.Employees;
                    NewHomegroup = "";
                    NewActivity = "";

                    NewUserName = Convert.ToString(objSQLReader["UserName"]);
                    Address = Convert.ToString(objSQLReader["Address"]);
                    PhoneNumber = Convert.ToString(objSQLReader["PhoneNumber"]);
                    MobilePhone = Convert.ToString(objSQLReader["MobilePhone"]);
                    NewHomegroup = Convert.ToString(objSQLReader["HomeGroup"]);
                    // This is an unboxing cast, so the column's runtime type must match the enum's
                    // underlying type. Otherwise an InvalidCastException lands in the catch below.
                    NewUserTypeID = (UserTypes)objSQLReader["UserTypes_ID"];

                    NewActivity = Convert.ToString(objSQLReader["Activity"]);

                    // A change of non-empty user name starts a new user; rows with an empty name
                    // only feed the user already in progress.
                    if ((NewUserName != OldUserName_Local) && !string.IsNullOrEmpty(NewUserName))
                    {
                        // Flushes the previous user, if any, into its list before a new object
                        // replaces it.
                        if (OldUserName_Local != "")
                        {
                            switch (OldUserTypeID)
                            {
                                case UserTypes.Employees:
                                    Users.Employees.Add(Employee);
                                    break;
                                case UserTypes.Students:
                                    // A student without a homegroup takes the last activity seen
                                    // for them.
                                    if (string.IsNullOrEmpty(Student.Homegroup) && !string.IsNullOrEmpty(OldActivity))
                                        Student.Homegroup = OldActivity;
                                    Users.Students.Add(Student);
                                    break;
                            }
                        }

                        // The marker '1' means the address is the first non-empty value of the
                        // MailAlias column for this SSN, followed by MailDomain.
                        if (objSQLReader["Email"].ToString() == "1")
                        {
                            NewEmail = GetMailAlias(Convert.ToString(objSQLReader["SSN"]), Convert.ToString(objSQLReader["MailAlias"]), ref LocalSQLDBConnection) + objSQLReader["MailDomain"].ToString();
                        }
                        else
                        {
                            NewEmail = Convert.ToString(objSQLReader["Email"]);
                        }

                        switch (NewUserTypeID)
                        {
                            case UserTypes.Employees:
                                // An object is only created when no user with that name is already
                                // in the list.
                                if (Users.Employees.Find(x => x.UserName == NewUserName) == null)
                                {
                                    Employee = new Employee();
                                    Employee.UserName = NewUserName;
                                    Employee.SSN = Convert.ToString(objSQLReader["SSN"]);
                                    Employee.GivenName = Convert.ToString(objSQLReader["GivenName"]);
                                    Employee.SurName = Convert.ToString(objSQLReader["LastName"]);
                                    Employee.BirthDay = Convert.ToDateTime(objSQLReader["BirthDay"]).ToString("dd-MM-yyyy");
                                    Employee.UniLogin = Convert.ToString(objSQLReader["UNILogin"]);
                                    Employee.Age = Convert.ToInt32(objSQLReader["Age"]);
                                    Employee.Tag = Convert.ToString(objSQLReader["Tag"]);
                                    Employee.Email = NewEmail;
                                }
                                break;
                            case UserTypes.Students:
                                if (Users.Students.Find(x => x.UserName == NewUserName) == null)
                                {
                                    Student = new Student();
                                    Student.UserName = NewUserName;
                                    Student.SSN = Convert.ToString(objSQLReader["SSN"]);
                                    Student.GivenName = Convert.ToString(objSQLReader["GivenName"]);
                                    Student.SurName = Convert.ToString(objSQLReader["LastName"]);
                                    Student.BirthDay = Convert.ToDateTime(objSQLReader["BirthDay"]).ToString("dd-MM-yyyy");
                                    Student.UNILogin = Convert.ToString(objSQLReader["UNILogin"]);
                                    Student.Age = Convert.ToInt32(objSQLReader["Age"]);
                                    Student.Tag = Convert.ToString(objSQLReader["Tag"]);
                                    Student.Email = NewEmail;
                                }
                                break;
                        }

                        // From here on, the address, phone and activity steps apply to this user.
                        OldUserName_Local = NewUserName;
                        OldActivity = "";
                        OldUserName_Local = NewUserName;
                        OldUserTypeID = NewUserTypeID;
                    }

                    // A homegroup from a later row of the same student is used only when none has
                    // been set yet.
                    if ((!string.IsNullOrEmpty(NewHomegroup)) && (OldUserTypeID != UserTypes.Employees) && (OldUserTypeID == UserTypes.Students) &&
                        string.IsNullOrEmpty(Student.Homegroup))
                        Student.Homegroup = NewHomegroup;

                    // The first non-empty address wins, and Place, PostalCode and City are taken
                    // from that same row so the four fields stay together.
                    if (!string.IsNullOrEmpty(Address))
                    {
                        switch (OldUserTypeID)
                        {
                            case UserTypes.Employees:
                                if (string.IsNullOrEmpty(Employee.Address))
                                {
                                    Employee.Address = Address;
                                    Employee.Place = Convert.ToString(objSQLReader["Place"]);
                                    Employee.PostalCode = Convert.ToString(objSQLReader["PostalCode"]);
                                    Employee.City = Convert.ToString(objSQLReader["City"]);
                                }
                                break;
                            case UserTypes.Students:
                                if (string.IsNullOrEmpty(Student.Address))
                                {
                                    Student.Address = Address;
                                    Student.Place = Convert.ToString(objSQLReader["Place"]);
                                    Student.PostalCode = Convert.ToString(objSQLReader["PostalCode"]);
                                    Student.City = Convert.ToString(objSQLReader["City"]);
                                }
                                break;
                        }
                    }

                    // The first non-empty phone number wins.
                    if (!string.IsNullOrEmpty(PhoneNumber))
                    {
                        switch (OldUserTypeID)
                        {
                            case UserTypes.Employees:
                                if (string.IsNullOrEmpty(Employee.PhoneNumber))
                                    Employee.PhoneNumber = PhoneNumber;
                                break;
                            case UserTypes.Students:
                                if (string.IsNullOrEmpty(Student.PhoneNumber))
                                    Student.PhoneNumber = PhoneNumber;
                                break;
                        }
                    }

                    // The first non-empty mobile number wins.
                    if (!string.IsNullOrEmpty(MobilePhone))
                    {
                        switch (OldUserTypeID)
                        {
                            case UserTypes.Employees:
                                if (string.IsNullOrEmpty(Employee.MobilePhone))
                                    Employee.MobilePhone = MobilePhone;
                                break;
                            case UserTypes.Students:
                                if (string.IsNullOrEmpty(Student.MobilePhone))
                                    Student.MobilePhone = MobilePhone;
                                break;
                        }
                    }

                    // An activity is added only when it differs from the previous one for this
                    // student. Rows A, A, B, A give the list A, B, A.
                    if (
                        (OldUserTypeID == UserTypes.Students) && (Student != null) &&
                        (NewActivity != OldActivity) &&
                        (!string.IsNullOrEmpty(NewActivity))
                    )
                    {
                        activity Activity = new activity();
                        Activity.Activity = NewActivity;

                        Student.Activities.Add(Activity);

                        OldActivity = NewActivity;
                    }
                }

                // The loop flushes a user only when the next one starts, so the last user is added
                // here.
                if (OldUserName_Local != "")
                {
                    switch (NewUserTypeID)
                    {
                        case UserTypes.Employees:
                            Users.Employees.Add(Employee);
                            break;
                        case UserTypes.Students:
                            if (string.IsNullOrEmpty(Student.Homegroup) && !string.IsNullOrEmpty(OldActivity))
                                Student.Homegroup = OldActivity;
                            Users.Students.Add(Student);
                            break;
                    }
                }
            }
            catch (Exception Ex)
            {
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")" +
                    "(" + Global_asax.userManagement.GetActualAsyncMethodName() + ")" +
                    ".\r\n" + Ex.Message + "\r\n" + SQLLocal, EventLogEntryType.Error);
                Users.ErrCode = ReadSQLResultErrorCode;
                Users.ErrorMessage = Ex.Message;
            }

            // The reader is closed before the connection, on the success path and after the
            // read-error catch alike.
            objSQLReader.Close();
            LocalSQLDBConnection.Close();

            return Users;
        }

        /// <summary>
        /// Returns the first non-null, non-empty value, in ascending order, of the column named by
        /// MailAlias for the given CPR. It returns an empty string when no row qualifies.
        /// </summary>
        public string GetMailAlias(string CPR, string MailAlias, ref SqlConnection LocalSQLDBConnection)
        {
            string Out = "";

            // MailAlias becomes a column name in the text, with single quotes doubled; only CPR
            // goes in as a parameter. The query runs while the caller's reader is still open on
            // the same connection, so that connection must allow multiple active result sets.
            SqlCommand objSQLCommand = new SqlCommand(
                    "SELECT Top 1 " + MailAlias.Replace("'", "''") +
                    " From Students" +
                    " Where (" + MailAlias.Replace("'", "''") + " Is Not Null)" +
                    " And (" + MailAlias.Replace("'", "''") + " <> '')" +
                    " And (cpr = @CPR)" +
                    " Order by " + MailAlias.Replace("'", "''") + "", LocalSQLDBConnection);
            objSQLCommand.Parameters.AddWithValue("@CPR", (object)CPR ?? "");
            SqlDataReader objSQLReader = objSQLCommand.ExecuteReader();
            // Without a row, Out keeps its empty default.
            if (objSQLReader.HasRows)
            {
                objSQLReader.Read();
                // The value is read back by the same column name that was selected.
                Out = Convert.ToString(objSQLReader[MailAlias]);
            }

            objSQLReader.Close();

            return Out;
        }

    }

}
