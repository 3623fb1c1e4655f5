/*
 * Exposes one web method that returns employee records: it decrypts the caller's credentials with
 * the class's Hash key, has Global_asax validate them and supply an open SQL connection, and then
 * hands that connection to RetrieveData_RetrieveEmployees. That method picks one of two SQL
 * queries by UserRequest.Customer, adds optional username and active-user filters, and sorts rows
 * by UserName, DepartmentCode and AccountingStartDate. It then folds the flat rows into Employee
 * objects, starting a new one whenever UserName changes and adding departments, phones and
 * accounting periods as their values change between consecutive rows. Errors are not thrown to the
 * caller: they are written to the event log and returned in ErrCode and ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.Services;
using ELDANOR.Data.Models;
using ELDANOR.Data.Controllers;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    /// <summary>
    /// Web service for retrieving employee data
    /// Provides information about employees, their accounts, departments
    /// </summary>
    [WebService(Namespace = "http://employees.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class NorvoRix : System.Web.Services.WebService
    {
        #region Private Constants

        /// <summary>
        /// Hash key for password encryption/decryption
        /// </summary>
        private readonly string Hash = "HASH_KEY_PLACEHOLDER";

        /// <summary>
        /// Module type identifier
        /// </summary>
        private readonly int ModuleType = 4;

        #endregion

        #region Public Classes

        /// <summary>
        /// Request parameters for user query
        /// </summary>
        public class UserRequest
        {
            /// <summary>
            /// If true, retrieve all users (students and employees)
            /// If false, retrieve all employees
            /// </summary>
            public bool AllUsers;

            /// <summary>
            /// If true, only active users will be retrieved
            /// </summary>
            public bool ActiveUsersOnly;

            /// <summary>
            /// Customer type (dalleFen or LANNEVIO)
            /// </summary>
            public CustomerName Customer;

            /// <summary>
            /// Optional filter by specific usernames (studie nr)
            /// </summary>
            public string[] Usernames;
        }

        /// <summary>
        /// Response object containing employees and error information
        /// </summary>
        public class EmployeesResult
        {
            /// <summary>
            /// Stays 0 on success; the retrieval method sets it to Global_asax.SQLSelectErrorCode
            /// when building or running the query fails, or to Global_asax.ReadSQLResultErrorCode
            /// when reading rows fails.
            /// </summary>
            public int ErrCode;
            /// <summary>
            /// Error Message (blank for no errors)
            /// </summary>
            public string ErrorMessage = "";

            /// <summary>
            /// List of retrieved employees
            /// </summary>
            public List<Employee> Employees = new List<Employee>();
        }

        /// <summary>
        /// Employee data model containing all personal and work information
        /// </summary>
        public class Employee
        {
            #region Public Variables

            /// <summary>
            /// Employee identification
            /// </summary>
            public string EmployeeType;
            /// <summary>
            /// EmployeeType and EmployeeNumber have no initializer, so they stay null when none of
            /// the employee's rows has a non-empty value; the other text fields default to "".
            /// </summary>
            public string EmployeeNumber;

            /// <summary>
            /// Personal information
            /// </summary>
            public string SSN = "";
            public string GivenName = "";
            public string SurName = "";
            public string Name = "";
            /// <summary>
            /// Taken as text from the SLI_ID column of the employee's first row.
            /// </summary>
            public string SLI_ID = "";
            /// <summary>
            /// Filled from the UserDomain column, not from a computed host name.
            /// </summary>
            public string FQDN = "";
            /// <summary>
            /// Filled from the StudieNr column; it is also the key that groups rows into one
            /// employee.
            /// </summary>
            public string UserName = "";
            public string PostalCode = "";
            public string City = "";
            /// <summary>
            /// The "-1" default matches the SQL fallback used when no SLS_Users row has this
            /// username.
            /// </summary>
            public string SLS_Number = "-1";
            public string Employee_Description = "";

            /// <summary>
            /// Organizational roles
            /// </summary>
            public string Manager = "";

            /// <summary>
            /// Contact information
            /// </summary>
            public List<PrivateMobilePhone> PrivateMobilePhoneNumbers = new List<PrivateMobilePhone>();
            public List<PrivatePhone> PrivatePhoneNumbers = new List<PrivatePhone>();
            /// <summary>
            /// Holds the WorkPhoneNumber column values, despite the list's name.
            /// </summary>
            public List<WorkPhoneNumber> MobilePhones = new List<WorkPhoneNumber>();

            /// <summary>
            /// Department affiliations
            /// </summary>
            public List<Department> Departments = new List<Department>();

            /// <summary>
            /// Accounting information
            /// </summary>
            public List<Accounting> Accountings = new List<Accounting>();

            #endregion
        }

        /// <summary>
        /// Private mobile phone information
        /// </summary>
        public class PrivateMobilePhone
        {
            public string PhoneNumber = "";
        }

        /// <summary>
        /// Private/fixed line phone information
        /// </summary>
        public class PrivatePhone
        {
            public string PhoneNumber = "";
        }

        /// <summary>
        /// Work mobile phone information
        /// </summary>
        public class WorkPhoneNumber
        {
            public string PhoneNumber = "";
        }

        /// <summary>
        /// Accounting information for financial tracking
        /// </summary>
        public class Accounting
        {
            /// <summary>
            /// Employment period dates
            /// </summary>
            public DateTime AccountingStartDate = new DateTime(1900, 1, 1);
            /// <summary>
            /// Both dates keep 1900-01-01 as the "no date" value, which is the same value the SQL
            /// substitutes for NULL.
            /// </summary>
            public DateTime AccountingEndDate = new DateTime(1900, 1, 1);

            /// <summary>
            /// Financial responsibility accounts
            /// </summary>
            public string ResponsebilityAccount = "";
            /// <summary>
            /// PurposeAccount and ProjectAccount, like ResponsebilityAccount, take the first
            /// non-empty value seen for the period.
            /// </summary>
            public string PurposeAccount = "";
            public string ProjectAccount = "";
        }

        /// <summary>
        /// Department affiliation information
        /// </summary>
        public class Department
        {
            /// <summary>
            /// Employee workplace address
            /// </summary>
            public string EmployeeDepartmentStreet = "";
            /// <summary>
            /// Filled from the first row that introduces this department code for the employee.
            /// </summary>
            public string EmployeeDepartmentPostalCode = "";
            public string EmployeeDepartmentCity = "";

            /// <summary>
            /// Department identification
            /// </summary>
            public string DepartmentCode = "";
            public string DepartmentName = "";
            public string DepartmentType = "";
            public string ActivityDepartmentName = "";
            public string ActivityDepartmentCode = "";

            /// <summary>
            /// Employment period
            /// </summary>
            public DateTime EmployementStartDate = new DateTime(1900, 1, 1);
            /// <summary>
            /// The SQL converts the source text with style 105 (dd-mm-yyyy) and falls back to
            /// 01-01-1900 when the value is NULL.
            /// </summary>
            public DateTime EmployementEndDate = new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// Customer name/identifier
        /// </summary>
        public enum CustomerName
        {
            /// <summary>
            /// Selects the plain Students query, which filters only on UserTypes_ID = 0.
            /// </summary>
            dalleFen = 0,
            /// <summary>
            /// Selects the query joined to ConfigurationTable, which has stricter filters on
            /// SLI_ID, end date and primary employment.
            /// </summary>
            LANNEVIO = 1
        }

        #endregion

        #region Public Web Service Functions

        /// <summary>
        /// Retrieves employee data from the system
        /// 
        /// Notes:
        ///   x) An authenticated login is required to call this function.
        ///   x) ErrCode equals 0 when everything is OK.
        /// </summary>
        /// <param name="WebServiceUser">Encrypted username for authentication</param>
        /// <param name="WebServicePassword">Encrypted password for authentication</param>
        /// <param name="Employees">Request parameters specifying which employees to retrieve</param>
        /// <returns>EmployeesResult containing list of employees or error information</returns>
        [WebMethod]
        public EmployeesResult Fagsystem_RetrieveEmployees(string WebServiceUser, string WebServicePassword, UserRequest Employees)
        {
            int UMSUserType_ID = -1;
            // Opened by CheckUserAndPassword; it can be non-null even when validation fails, which
            // is why the failure path closes it.
            SqlConnection LocalSQLDBConnection = null;
            string UserName;

            // Save encrypted values for logging
            EmployeesResult Result = new EmployeesResult();
            // Keeps the value as the caller sent it, because WebServiceUser is overwritten with
            // the decrypted text two lines below.
            UserName = WebServiceUser;

            // Decrypt username and password
            WebServiceUser = ELDANOR.Data.Utilities.PasswordCrypto.Decrypt(WebServiceUser, Hash);
            // Username and password are both decrypted with the same Hash key before they are
            // checked.
            WebServicePassword = ELDANOR.Data.Utilities.PasswordCrypto.Decrypt(WebServicePassword, Hash);

            // Validate credentials and open database connection
            Global_asax.CheckUserAndPassword(WebServiceUser, WebServicePassword, null, null, ModuleType, out Result.ErrorMessage, out Result.ErrCode, out LocalSQLDBConnection, out UMSUserType_ID);
            // CheckUserAndPassword writes ErrorMessage and ErrCode straight into Result through
            // out parameters, so a non-zero code here already carries the message that is returned
            // to the caller.
            if (Result.ErrCode != 0)
            {
                // Log authentication failure
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("Fagsystem_RetrieveEmployees") + ") Error.\r\n" +
                                               "Username = " + UserName + "\r\n" +
                                               "Decrypted Username = " + WebServiceUser, EventLogEntryType.Error);

                // Closed here because this early return skips the Close call at the end of the
                // method.
                if (LocalSQLDBConnection != null)
                {
                    LocalSQLDBConnection.Close();
                }
                // The caller gets the authentication error with an empty Employees list.
                return Result;
            }

            // Retrieve employee data
            Result = RetrieveData_RetrieveEmployees(LocalSQLDBConnection, Employees);

            // RetrieveData_RetrieveEmployees catches its own exceptions and always returns a
            // result, so this Close is reached on both success and SQL failure.
            LocalSQLDBConnection.Close();

            return Result;
        }

        /// <summary>
        /// Retrieves and processes employee data from database
        /// </summary>
        /// <param name="LocalSQLDBConnection">Database connection</param>
        /// <param name="Employees">Request parameters for filtering</param>
        /// <returns>EmployeesResult containing employee data</returns>
        public EmployeesResult RetrieveData_RetrieveEmployees(SqlConnection LocalSQLDBConnection, UserRequest Employees)
        {
            // Both the command and the reader are created in the first try block and used in the
            // second, so they are declared here, outside both.
            SqlCommand localCommand;
            SqlDataReader localReader;
            // Kept outside the try blocks so both catch handlers can write the full SQL text to
            // the event log.
            string SQLString = "";
            EmployeesResult Result = new EmployeesResult();

            // This block covers building and running the query; any failure here returns early
            // with SQLSelectErrorCode and no employees.
            try
            {
                // Build SQL query based on customer type
                switch (Employees.Customer)
                {
                    // If Customer is neither enum value, SQLString stays empty, the appended
                    // fragments alone form no valid statement, and the failure ends up in the
                    // catch below.
                    case CustomerName.dalleFen:
                        {
                            // Both queries select the same column aliases, so the same row-reading
                            // loop works for either customer; this one keeps only Students rows
                            // with UserTypes_ID = 0.
                            SQLString = @"
Select Distinct 
UserDomain, StudieNr As UserName 

, IsNull((Select Top 1 SLS_ID From SLS_Users Where (Username = StudieNr)), -1) As SLS_ID 
, IsNull(PostNummer, '') As PostalCode, IsNull(City, '') As City 
, SLI_ID 
, IsNull(PhoneNumber, '') As PrivatePhone 
, CPR As SSN, IsNull(ForNavne, '') As GivenName, IsNull(Efternavn, '') As LastName 
, IsNull(IsNull(PreferedName, Fullname), '') As Name 
, IsNull(ActiveDirectoryManagerSamAccountName, '') As Manager 
, IsNull(PrivateMobilePhone, '') As PrivateMobilePhone, IsNull(WorkPhoneNumber, '') As WorkPhoneNumber 

, IsNull(ActiveDirectoryEmployeeNumber, '') As EmployeeNumber, IsNull(ActiveDirectoryEmployeeType, '') As EmployeeType 
, IsNull(ResponsebilityAccount, '') As ResponsebilityAccount, IsNull(PurposeAccount, '') As PurposeAccount, IsNull(ProjectAccount, '') As ProjectAccount 

, IsNull(Employee_Description, '') As Employee_Description 
, IsNull(AccountingStartDate, '1900-01-01') As AccountingStartDate, IsNull(AccountingEndDate, '1900-01-01') As AccountingEndDate 

, Convert(datetime, IsNull(Aktiviteter_StartDato, '01-01-1900'), 105) As EmploymentStartDate, Convert(datetime, IsNull(Aktiviteter_SlutDato, '01-01-1900'), 105) As EmploymentEndDate 
, IsNull(ActivityDisplayName, '') As DepartmentCode, IsNull(AFDELINGSNAVN, '') As DepartmentName, IsNull(RowType, '') As DepartmentType, IsNull(ActivityDepartmentName, '') As ActivityDepartmentName, IsNull(ActivityDepartmentNumber, '') As ActivityDepartmentCode 
, IsNull(EmployeeDepartmentStreet, '') As EmployeeDepartmentStreet, IsNull(EmployeeDepartmentPostalCode, '') As EmployeeDepartmentPostalCode, IsNull(EmployeeDepartmentCity, '') As EmployeeDepartmentCity 

From 
Students 
Where 
(UserTypes_ID = 0) 
";
                        }
                        break;

                    case CustomerName.LANNEVIO:
                        {
                            // Joins Students to ConfigurationTable rows that have an
                            // SLSSettings_ID, matching on Template. Rows must have a non-zero
                            // SLI_ID, be primary employments, and have an AccountingEndDate today
                            // or later; a NULL end date counts as 3000-01-01, so open-ended rows
                            // are kept.
                            SQLString = @" 
Select Distinct 
UserDomain, StudieNr As UserName 

, IsNull((Select Top 1 SLS_ID From SLS_Users Where (Username = StudieNr)), -1) As SLS_ID 
, IsNull(PostNummer, '') As PostalCode, IsNull(City, '') As City 
, SLI_ID 
, IsNull(PhoneNumber, '') As PrivatePhone 
, CPR As SSN, IsNull(ForNavne, '') As GivenName, IsNull(Efternavn, '') As LastName 
, IsNull(IsNull(PreferedName, Fullname), '') As Name 
, IsNull(ActiveDirectoryManagerSamAccountName, '') As Manager 
, IsNull(PrivateMobilePhone, '') As PrivateMobilePhone, IsNull(WorkPhoneNumber, '') As WorkPhoneNumber 

, IsNull(ActiveDirectoryEmployeeNumber, '') As EmployeeNumber, IsNull(ActiveDirectoryEmployeeType, '') As EmployeeType 
, IsNull(ResponsebilityAccount, '') As ResponsebilityAccount, IsNull(PurposeAccount, '') As PurposeAccount, IsNull(ProjectAccount, '') As ProjectAccount 

, IsNull(Employee_Description, '') As Employee_Description 
, IsNull(AccountingStartDate, '1900-01-01') As AccountingStartDate, IsNull(AccountingEndDate, '1900-01-01') As AccountingEndDate 

, Convert(datetime, IsNull(Aktiviteter_StartDato, '01-01-1900'), 105) As EmploymentStartDate, Convert(datetime, IsNull(Aktiviteter_SlutDato, '01-01-1900'), 105) As EmploymentEndDate 
, IsNull(ActivityDisplayName, '') As DepartmentCode, IsNull(AFDELINGSNAVN, '') As DepartmentName, IsNull(RowType, '') As DepartmentType, IsNull(ActivityDepartmentName, '') As ActivityDepartmentName, IsNull(ActivityDepartmentNumber, '') As ActivityDepartmentCode 
, IsNull(EmployeeDepartmentStreet, '') As EmployeeDepartmentStreet, IsNull(EmployeeDepartmentPostalCode, '') As EmployeeDepartmentPostalCode, IsNull(EmployeeDepartmentCity, '') As EmployeeDepartmentCity 

From
Students, (Select Template, SLSSettings_ID From ConfigurationTable Where (SLSSettings_ID Is Not Null)) As ConfigurationTable
Where
(ConfigurationTable.Template = Students.Template) 
And (UserTypes_ID = 0) 
And (IsNull(SLI_ID, 0) <> 0) 
And (IsNull(AccountingEndDate, '3000-01-01') >= GetDate())  -- Fjern alle ansættelses forhold som er gamle
And (PrimaryEmployment = 'True') -- Skal der norm på andre afdelinger med skal denne være deaktiveret
";
                        }
                        break;
                }

                // Apply user filter if specified
                if (!Employees.AllUsers && Employees.Usernames != null)
                {
                    // Appended after the Where clause, so the leading And is needed. AllUsers only
                    // decides whether this username filter applies; a null Usernames array also
                    // leaves it out.
                    SQLString = SQLString + @" And (StudieNr In ({students}))";
                }
                if (Employees.ActiveUsersOnly)
                {
                    // Adds the condition text held in IntegrationCall.ActiveUsersOnly to the end
                    // of the Where clause.
                    SQLString = SQLString + IntegrationCall.ActiveUsersOnly;
                }

                // The reading loop depends on this ordering: all rows of one user must be
                // adjacent, and within a user rows with the same department code must be adjacent
                // for department de-duplication to work.
                SQLString = SQLString + " Order By UserName, DepartmentCode, AccountingStartDate \r\n";

                // Execute query
                localCommand = new SqlCommand(SQLString, LocalSQLDBConnection);
                // Uses exactly the same condition as the filter above, so the {students} token in
                // the SQL is always paired with parameters named from "students".
                if (!Employees.AllUsers && Employees.Usernames != null)
                {
                    SqlHelper.AddArrayParameters<string>(localCommand, "students", Employees.Usernames);
                }
                // The timeout comes from shared configuration in Global_asax.userManagement rather
                // than the SqlCommand default.
                localCommand.CommandTimeout = Global_asax.userManagement.CommandTimeOut;
                localReader = localCommand.ExecuteReader();
            }
            catch (Exception ex)
            {
                // The log entry includes the whole SQL text, including any appended filters, to
                // help diagnose a failed statement.
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("RetrieveData_RetrieveEmployees") + ") SQL Error.\r\n" + ex.Message + "\r\n" + SQLString, EventLogEntryType.Error);
                Result.ErrCode = Global_asax.SQLSelectErrorCode;
                Result.ErrorMessage = ex.Message;
                return Result;
            }

            // Failures while reading rows land in the catch below with ReadSQLResultErrorCode; any
            // employees already added to Result.Employees remain in the returned result.
            try
            {
                // Process results
                string UserName_Key = "";
                // The UserName of the employee currently being built; it is empty before the first
                // row, which is how the loop tells that there is no previous employee to save.
                string UserName_Backup = "";
                // The _Backup variables hold the current row's values, and the Previous variables
                // hold the last value added to the current employee's lists.
                DateTime AccountingStartDate_Backup = new DateTime(1900, 1, 1);
                DateTime PreviousAccountingStartDate = new DateTime(1900, 1, 1);
                string DepartmentCode_Backup = "";
                string PreviousDepartmentCode = "";
                string PrivateMobilePhoneNumber_Backup = "";
                string PreviousPrivateMobilePhoneNumber = "";
                string PrivatePhoneNumber_Backup = "";
                string PreviousPrivatePhoneNumber = "";
                string WorkPhoneNumber_Backup = "";
                string PreviousWorkPhoneNumber = "";
                string EmployeeNumber_Backup = "";
                string EmployeeType_Backup = "";
                string ResponsebilityAccount_Backup = "";
                string PurposeAccount_Backup = "";
                string ProjectAccount_Backup = "";
                string Employee_Description_Backup = "";

                // Result_Employee and Result_Accounting are built up across several rows and added
                // to their parent lists only when the user or the accounting period changes.
                Employee Result_Employee = null;
                Accounting Result_Accounting = null;

                // One employee usually spans several consecutive rows, one for each department or
                // accounting combination returned by the Distinct query.
                while (localReader.Read())
                {
                    UserName_Key = Convert.ToString(localReader["UserName"]);
                    DepartmentCode_Backup = Convert.ToString(localReader["DepartmentCode"]);
                    PrivateMobilePhoneNumber_Backup = Convert.ToString(localReader["PrivateMobilePhone"]);
                    PrivatePhoneNumber_Backup = Convert.ToString(localReader["PrivatePhone"]);
                    WorkPhoneNumber_Backup = Convert.ToString(localReader["WorkPhoneNumber"]);
                    EmployeeNumber_Backup = Convert.ToString(localReader["EmployeeNumber"]);
                    EmployeeType_Backup = Convert.ToString(localReader["EmployeeType"]);
                    ResponsebilityAccount_Backup = Convert.ToString(localReader["ResponsebilityAccount"]);
                    PurposeAccount_Backup = Convert.ToString(localReader["PurposeAccount"]);
                    ProjectAccount_Backup = Convert.ToString(localReader["ProjectAccount"]);
                    Employee_Description_Backup = Convert.ToString(localReader["Employee_Description"]);
                    // The SQL substitutes 1900-01-01 for NULL, so this conversion always receives
                    // a date, and that sentinel later means "no accounting period".
                    AccountingStartDate_Backup = Convert.ToDateTime(localReader["AccountingStartDate"]);

                    // New employee encountered
                    if ((UserName_Key ?? "") != (UserName_Backup ?? ""))
                    {
                        // Save previous employee
                        if (!string.IsNullOrEmpty(UserName_Backup))
                        {
                            // A pending accounting period belongs to the previous employee and has
                            // to be added before that employee is stored.
                            if (Result_Accounting != null)
                            {
                                Result_Employee.Accountings.Add(Result_Accounting);
                            }

                            // Added to the result only when the next user's first row appears; the
                            // last employee is added after the loop.
                            Result.Employees.Add(Result_Employee);
                        }

                        // Create new employee
                        Result_Employee = new Employee
                        {
                            FQDN = Convert.ToString(localReader["UserDomain"]),
                            UserName = UserName_Key,
                            SSN = Convert.ToString(localReader["SSN"]),
                            GivenName = Convert.ToString(localReader["GivenName"]),
                            SurName = Convert.ToString(localReader["LastName"]),
                            Name = Convert.ToString(localReader["Name"]),
                            SLI_ID = Convert.ToString(localReader["SLI_ID"]),
                            SLS_Number = Convert.ToString(localReader["SLS_ID"]),
                            Manager = Convert.ToString(localReader["Manager"]),
                            PostalCode = Convert.ToString(localReader["PostalCode"]),
                            City = Convert.ToString(localReader["City"])
                        };

                        // Reset tracking variables
                        UserName_Backup = UserName_Key;
                        // The Employee built just above takes its identity, name, address and
                        // manager only from the user's first row. The department, private mobile,
                        // work phone and accounting trackers restart here, so this user's first
                        // values are added even if they equal the previous user's last values.
                        PreviousDepartmentCode = "";
                        PreviousPrivateMobilePhoneNumber = "";
                        PreviousWorkPhoneNumber = "";
                        PreviousAccountingStartDate = new DateTime(1900, 1, 1);
                        // Cleared so the new employee's accounting fields are never filled into
                        // the previous employee's period.
                        Result_Accounting = null;
                    }

                    // Track department changes
                    if ((DepartmentCode_Backup ?? "") != (PreviousDepartmentCode ?? "") & !string.IsNullOrEmpty(DepartmentCode_Backup))
                    {
                        // Added when the code differs from the last one added for this user and is
                        // not empty. Example: codes D1, D1, D2 give two departments, because the
                        // sort keeps identical codes adjacent. The details come from the first row
                        // with that code.
                        var Result_Department = new Department
                        {
                            DepartmentCode = DepartmentCode_Backup,
                            DepartmentName = Convert.ToString(localReader["DepartmentName"]),
                            DepartmentType = Convert.ToString(localReader["DepartmentType"]),
                            ActivityDepartmentName = Convert.ToString(localReader["ActivityDepartmentName"]),
                            ActivityDepartmentCode = Convert.ToString(localReader["ActivityDepartmentCode"]),
                            EmployementStartDate = Convert.ToDateTime(localReader["EmploymentStartDate"]),
                            EmployementEndDate = Convert.ToDateTime(localReader["EmploymentEndDate"]),
                            EmployeeDepartmentStreet = Convert.ToString(localReader["EmployeeDepartmentStreet"]),
                            EmployeeDepartmentPostalCode = Convert.ToString(localReader["EmployeeDepartmentPostalCode"]),
                            EmployeeDepartmentCity = Convert.ToString(localReader["EmployeeDepartmentCity"])
                        };

                        Result_Employee.Departments.Add(Result_Department);
                        // Recorded so later rows with the same code are skipped.
                        PreviousDepartmentCode = DepartmentCode_Backup;
                    }

                    // Track private mobile phone changes
                    if ((PrivateMobilePhoneNumber_Backup ?? "") != (PreviousPrivateMobilePhoneNumber ?? "") & !string.IsNullOrEmpty(PrivateMobilePhoneNumber_Backup))
                    {
                        // Only consecutive repeats are skipped: values A, A, B, A add A, B, A,
                        // because the comparison is against the last number added and not against
                        // the whole list.
                        var Result_PrivateMobilePhone = new PrivateMobilePhone
                        {
                            PhoneNumber = PrivateMobilePhoneNumber_Backup
                        };

                        Result_Employee.PrivateMobilePhoneNumbers.Add(Result_PrivateMobilePhone);
                        // Recorded so the next row with the same number adds nothing.
                        PreviousPrivateMobilePhoneNumber = PrivateMobilePhoneNumber_Backup;
                    }

                    // Track private phone changes
                    if ((PrivatePhoneNumber_Backup ?? "") != (PreviousPrivatePhoneNumber ?? "") & !string.IsNullOrEmpty(PrivatePhoneNumber_Backup))
                    {
                        // Uses the same consecutive-change rule as the private mobile numbers,
                        // reading the PrivatePhone column alias.
                        var Result_PrivatePhone = new PrivatePhone
                        {
                            PhoneNumber = PrivatePhoneNumber_Backup
                        };

                        Result_Employee.PrivatePhoneNumbers.Add(Result_PrivatePhone);
                        // Recorded so a repeat on the next row is skipped.
                        PreviousPrivatePhoneNumber = PrivatePhoneNumber_Backup;
                    }

                    // Track work phone changes
                    if ((WorkPhoneNumber_Backup ?? "") != (PreviousWorkPhoneNumber ?? "") & !string.IsNullOrEmpty(WorkPhoneNumber_Backup))
                    {
                        // Work numbers follow the same consecutive-change rule but are stored in
                        // the MobilePhones list.
                        var Result_WorkPhoneNumber = new WorkPhoneNumber
                        {
                            PhoneNumber = WorkPhoneNumber_Backup
                        };

                        // Added to MobilePhones, the Employee list typed for work numbers.
                        Result_Employee.MobilePhones.Add(Result_WorkPhoneNumber);
                        PreviousWorkPhoneNumber = WorkPhoneNumber_Backup;
                    }

                    // Track employee number
                    if (string.IsNullOrEmpty(Result_Employee.EmployeeNumber))
                    {
                        // The first non-empty EmployeeNumber among the user's rows wins; later
                        // rows never overwrite it.
                        if (!string.IsNullOrEmpty(EmployeeNumber_Backup))
                        {
                            Result_Employee.EmployeeNumber = EmployeeNumber_Backup;
                        }
                    }

                    // Track employee type
                    if (string.IsNullOrEmpty(Result_Employee.EmployeeType))
                    {
                        // As with EmployeeNumber, the first non-empty type wins.
                        if (!string.IsNullOrEmpty(EmployeeType_Backup))
                        {
                            Result_Employee.EmployeeType = EmployeeType_Backup;
                        }
                    }

                    // Track accounting date changes
                    if (AccountingStartDate_Backup != PreviousAccountingStartDate && AccountingStartDate_Backup != new DateTime(1900, 1, 1))
                    {
                        // A new period starts when the start date differs from the previous row's
                        // and is not the 1900-01-01 sentinel. Example: start dates 2020, 2021,
                        // 2020 across two departments give three periods, because only the
                        // previous start date is compared.
                        if (Result_Accounting != null)
                        {
                            Result_Employee.Accountings.Add(Result_Accounting);
                        }

                        // The end date is taken from the row that opens the period; later rows
                        // with the same start date do not change it.
                        Result_Accounting = new Accounting
                        {
                            AccountingStartDate = Convert.ToDateTime(localReader["AccountingStartDate"]),
                            AccountingEndDate = Convert.ToDateTime(localReader["AccountingEndDate"])
                        };
                        // Rows with the sentinel date leave this unchanged, so they never open or
                        // close a period.
                        PreviousAccountingStartDate = AccountingStartDate_Backup;
                    }

                    // Track accounting responsibility
                    if (Result_Accounting != null)
                    {
                        // Rows belonging to the open period, including rows with the sentinel
                        // start date, can fill this account if it is still blank; the first
                        // non-empty value wins.
                        if (string.IsNullOrEmpty(Result_Accounting.ResponsebilityAccount))
                        {
                            if (!string.IsNullOrEmpty(ResponsebilityAccount_Backup))
                            {
                                Result_Accounting.ResponsebilityAccount = ResponsebilityAccount_Backup;
                            }
                        }

                        // Track purpose account
                        if (string.IsNullOrEmpty(Result_Accounting.PurposeAccount))
                        {
                            // Same first-non-empty rule as the responsibility account.
                            if (!string.IsNullOrEmpty(PurposeAccount_Backup))
                            {
                                Result_Accounting.PurposeAccount = PurposeAccount_Backup;
                            }
                        }

                        // Track project account
                        if (string.IsNullOrEmpty(Result_Accounting.ProjectAccount))
                        {
                            // Same first-non-empty rule for the project account.
                            if (!string.IsNullOrEmpty(ProjectAccount_Backup))
                            {
                                Result_Accounting.ProjectAccount = ProjectAccount_Backup;
                            }
                        }
                    }

                    // Track description
                    if (string.IsNullOrEmpty(Result_Employee.Employee_Description))
                    {
                        // The first non-empty description among the user's rows is kept.
                        if (!string.IsNullOrEmpty(Employee_Description_Backup))
                        {
                            Result_Employee.Employee_Description = Employee_Description_Backup;
                        }
                    }
                }

                // Save last employee
                if (!string.IsNullOrEmpty(UserName_Backup))
                {
                    // No rows leaves UserName_Backup empty, so the result has an empty Employees
                    // list and ErrCode 0; otherwise the last employee and its open period are
                    // saved here.
                    if (Result_Accounting != null)
                    {
                        Result_Employee.Accountings.Add(Result_Accounting);
                    }

                    // Without this step the final user would be lost, because employees are
                    // otherwise added only when the next user's rows begin.
                    Result.Employees.Add(Result_Employee);
                }
            }
            catch (Exception ex)
            {
                // This message has no "SQL Error" label, which tells it apart in the event log
                // from the failure logged while building or running the query.
                Global_asax.objEventLog.WriteEntry("(" + HttpContext.Current.Request.Url.AbsolutePath + ")(" + Global_asax.userManagement.GetActualAsyncMethodName("RetrieveData_RetrieveEmployees") + ").\r\n" + ex.Message + "\r\n" + SQLString, EventLogEntryType.Error);
                // This distinct code tells the caller that the query ran but reading its rows
                // failed.
                Result.ErrCode = Global_asax.ReadSQLResultErrorCode;
                Result.ErrorMessage = ex.Message;
            }

            // Returns whatever was collected, together with any error code set by the catch above.
            return Result;
        }

        #endregion
    }
}
