/*
 * Offers one SOAP method that returns the school's edCom departments, each with its students and
 * employees. The method first checks the caller's web service login for the module. It then hands
 * the opened connection to RetrieveData, which runs one joined query and folds the sorted rows
 * into departments. A refused login or a failed query is reported in the result's ErrCode and
 * ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    /// <summary>
    /// Web service for the edCom system: the school's edCom departments (edComSettings) with the students and employees of
    /// the templates set up for each (ConfigurationTable.edComSettings_ID). The caller logs in as a web service user of the
    /// edCom module (WebLogins, module 7).
    /// </summary>
    [WebService(Namespace = "http://edcom.example/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class edCom : WebService
    {
        /// <summary>
        /// The module number passed to IntegrationCall.LetIn together with the caller's
        /// credentials.
        /// </summary>
        private const int ModuleType = 7;

        #region Public Classes

        /// <summary>The departments asked for: all, or the department codes listed.</summary>
        public class Options
        {
            public bool AllDepartments;
            public List<string> Departments = new List<string>();
        }

        public class Person
        {
            public string UserName = "";
            public string GivenName = "";
            public string SurName = "";
        }

        public class Department
        {
            public string DepartmentCode = "";
            public string Description = "";
            public List<Person> Students = new List<Person>();
            public List<Person> Employees = new List<Person>();
        }

        public class SchoolInformation
        {
            public int ErrCode;
            public string ErrorMessage = "";
            public List<Department> Departments = new List<Department>();
        }

        #endregion

        [WebMethod]
        public SchoolInformation RetrieveSchoolInformation(string WebServiceUser, string WebServicePassword, Options Departments)
        {
            // On a refused login the result carries LetIn's code and message and no departments;
            // otherwise the connection LetIn opened is disposed once the data is read.
            if (!IntegrationCall.LetIn(WebServiceUser, WebServicePassword, ModuleType, "edCom.RetrieveSchoolInformation", out SqlConnection connection, out int errCode, out string message))
                return new SchoolInformation { ErrCode = errCode, ErrorMessage = message };
            using (connection)
                return RetrieveData(connection, Departments);
        }

        /// <summary>
        /// The Options and the DepartmentCode column name are handed to IntegrationCall.Read
        /// together with the {departments} marker in the query.
        /// </summary>
        public SchoolInformation RetrieveData(SqlConnection LocalSQLDBConnection, Options oOptions)
        {
            var result = new SchoolInformation();
            Department department = null;
            // The left joins keep a department that has no templates or students: it comes as one
            // row with a NULL Studienr and ends up with empty lists. Distinct drops repeated rows
            // when the joins yield the same student twice for a department.
            result.ErrorMessage = IntegrationCall.Read(LocalSQLDBConnection, @"
Select Distinct edComSettings.ID, IsNull(edComSettings.DepartmentCode, '') As DepartmentCode, IsNull(edComSettings.Description, '') As Description
, Students.Studienr, Students.UserTypes_ID, IsNull(Students.Fornavne, '') As GivenName, IsNull(Students.Efternavn, '') As SurName
From edComSettings
Left Join ConfigurationTable On (ConfigurationTable.edComSettings_ID = edComSettings.ID)
Left Join Students On (Students.Template = ConfigurationTable.Template)
Where (1 = 1) {departments}
Order By edComSettings.ID, Students.Studienr
", "edComSettings.DepartmentCode", oOptions.AllDepartments, oOptions.Departments, reader =>
            {
                string code = Convert.ToString(reader["DepartmentCode"]);
                // Rows are sorted by department, so a new department starts whenever the code
                // differs from the previous row's. Example: codes A, A, B give two departments,
                // with both A rows filling the first.
                if (department == null || department.DepartmentCode != code)
                {
                    department = new Department { DepartmentCode = code, Description = Convert.ToString(reader["Description"]) };
                    result.Departments.Add(department);
                }
                // Skips the NULL student of an empty department's row.
                if (reader["Studienr"] != DBNull.Value)
                {
                    // A UserTypes_ID of 0 puts the person among the Employees; any other value
                    // puts them among the Students.
                    var user = new Person { UserName = Convert.ToString(reader["Studienr"]), GivenName = Convert.ToString(reader["GivenName"]), SurName = Convert.ToString(reader["SurName"]) };
                    (Convert.ToInt32(reader["UserTypes_ID"]) == 0 ? department.Employees : department.Students).Add(user);
                }
            }, "edCom.RetrieveData") ?? "";
            // An empty message from Read gives ErrCode 0; any text gives the select error code.
            result.ErrCode = result.ErrorMessage.Length == 0 ? 0 : Global_asax.SQLSelectErrorCode;
            return result;
        }
    }
}
