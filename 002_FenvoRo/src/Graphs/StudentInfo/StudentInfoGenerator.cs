/*
 * Loads one student's profile from SQL Server into a Student object for absence views.
 * GetAbsenceStatStudent opens one connection and runs two queries on it: the first joins the
 * student's record, geocode, note, internship and access data by login and maps the single row,
 * and the second reads education and school-period dates. UserVariables decides whether SSN and
 * phone numbers are copied or left empty. GetAbsenceStudent blocks on that async method, adjusts
 * the address, adds a portrait URL and replaces the period dates with those from
 * ReportIntervalGenerator. Both methods return null when no record matches the login.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Data;
using System.Threading.Tasks;
using ELDANOR.Data.Controllers.Absence.Generators;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Models.UserManagement;

namespace FenvoRo.Dallefen.Graphs.StudentInfo
{
    public class StudentInfoGenerator
    {
        /// <summary>
        /// Returns null when the first query finds no row; otherwise returns the populated Student.
        /// The second query runs only after the first has succeeded.
        /// </summary>
        public static async Task<Student> GetAbsenceStatStudent(string username, UserVariables userVariableObject)
        {
            // The login is stored first so the birthday warning further down can include it in its
            // log entry.
            Student AbsenceStatStudentObject = new Student { CurrentStudentLogin = username};

            // Both queries share this connection, and the using block disposes it on every exit,
            // including the early null return.
            using (SqlConnection conn = await Global_asax.userManagement.Connect2SQLServerNoErrorHandlingAsync("UMS Web"))
            {
                // First query: Get user information
                string sqlStr =
                    @"
-- Declare @NoteType as int = 5
-- Declare @StudentLogin as nvarchar(100) = 'STU_10001'

    SELECT 
        SLI.ID AS SLI_ID,
        SLI.CPR AS SSN,
        GivenName,
        SurName,
        ISNULL(MobilePhone, '-') AS MobilePhone,
        ISNULL(PhoneNumber, '-') AS PhoneNumber,
        ISNULL(PrivateMail, '-') AS Email,
        ISNULL(Adresse, '') AS Address,
        ISNULL(Sted, '') AS Place,
        ISNULL(PostNummer, '') AS Zipcode,
        ISNULL(Students.City, '') AS City,
        ISNULL(lat, '0') AS Lat,
        ISNULL(long, '0') AS Lng,
        Age,
        BirthDay,
        ISNULL(Absence_Notes.note, '') AS BeAwareNote,
        ISNULL(Students.Internship_CategoryCode, '-') AS InternshipCategoryCode,
        ISNULL(Guardian1Name, '') + ' ' + ISNULL(Guardian1SurName, '') AS Guardian1_DisplayName,
        ISNULL(Guardian1PhoneNumber, '') AS Guardian1PhoneNumber,
        ISNULL(Guardian2Name, '') + ' ' + ISNULL(Guardian2SurName, '') AS Guardian2_DisplayName,
        ISNULL(Guardian2PhoneNumber, '') AS Guardian2PhoneNumber,
        ISNULL(SchoolCommunityHomeRoomNumber, '') AS RoomNumber,
        ISNULL(SchoolCommunityHomeDepartment, '') AS Department,
        SchoolCommunityHomeStartDate,
        SchoolCommunityHomeEndDate,
        ISNULL(Internship_CompanyName, '') AS Internship_CompanyName,
        ISNULL(Internship_ContactName, '') + ' ' + ISNULL(Internship_ContactSurName, '') AS Internship_Fullname,
        ISNULL(Internship_Adress, '') AS Internship_Address,
        ISNULL(Internship_PostalCode, '') AS Internship_PostalCode,
        ISNULL(Internship_City, '') AS Internship_City,
        ISNULL(Internship_ContactMobilePhone, '') AS Internship_ContactMobilePhone,
        ISNULL(Internship_ContactMail, '') AS Internship_ContactMail,
        ExtendedMunicipalityAccess.IndependentUseOfJobLog,
        ExtendedMunicipalityAccess.SearchableCV
    FROM SLI
    LEFT JOIN Users_GeoCode ON Users_GeoCode.SLI_ID = SLI.ID
    LEFT JOIN Students ON Students.SLI_ID = SLI.ID
    LEFT JOIN Absence_Notes ON Absence_Notes.SLI_ID = SLI.ID AND Absence_Notes.notetype = @NoteType
    LEFT JOIN ExtendedMunicipalityAccess ON ExtendedMunicipalityAccess.SLI_ID = SLI.ID
    WHERE SLI_ID_Student = @StudentLogin
";

                using (SqlCommand comm = new SqlCommand(sqlStr, conn))
                {
                    comm.Parameters.AddWithValue("@StudentLogin", username);
                    // The note type is part of the LEFT JOIN condition rather than the WHERE
                    // clause, so a student with no note of this type still returns a row, with an
                    // empty BeAwareNote.
                    comm.Parameters.AddWithValue("@NoteType", 5);

                    DataSet ds = new DataSet();
                    var da = new SqlDataAdapter(comm);
                    da.Fill(ds);
                    // An unknown login ends the method here with null, and the second query never
                    // runs.
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        return null;
                    }

                    // Only the first row is read, so any extra rows caused by the joins, such as
                    // several matching notes, are ignored.
                    DataRow dr = ds.Tables[0].Rows[0];
                    AbsenceStatStudentObject.CurrentSLI_ID = Convert.ToInt32(dr["SLI_ID"]);
                    // These two columns are not wrapped in ISNULL, and a DBNull interpolates as an
                    // empty string, so a missing surname gives "Anna " with a trailing space.
                    AbsenceStatStudentObject.DisplayName = $"{dr["GivenName"]} {dr["SurName"]}";

                    AbsenceStatStudentObject.Address = Convert.ToString(dr["Address"]);
                    AbsenceStatStudentObject.City = Convert.ToString(dr["City"]);
                    AbsenceStatStudentObject.BeawareNote = Convert.ToString(dr["BeAwareNote"]);

                    AbsenceStatStudentObject.Guardian1_DisplayName = Convert.ToString(dr["Guardian1_DisplayName"]);
                    AbsenceStatStudentObject.Guardian1_Phone = Convert.ToString(dr["Guardian1PhoneNumber"]);
                    AbsenceStatStudentObject.Guardian2_DisplayName = Convert.ToString(dr["Guardian2_DisplayName"]);
                    AbsenceStatStudentObject.Guardian2_Phone = Convert.ToString(dr["Guardian2PhoneNumber"]);
                    // The SQL always joins the two name parts with a space, so a guardian whose
                    // name parts are both NULL arrives as " " rather than empty.
                    // IsNullOrWhiteSpace treats that value as no guardian.
                    AbsenceStatStudentObject.GuardianFound = !String.IsNullOrWhiteSpace(AbsenceStatStudentObject.Guardian1_DisplayName) ||
                        !String.IsNullOrWhiteSpace(AbsenceStatStudentObject.Guardian2_DisplayName);

                    AbsenceStatStudentObject.CompanyName = Convert.ToString(dr["Internship_CompanyName"]);
                    AbsenceStatStudentObject.CompanyAddress = Convert.ToString(dr["Internship_Address"]);
                    AbsenceStatStudentObject.CompanyCity = Convert.ToString(dr["Internship_City"]);
                    AbsenceStatStudentObject.CompanyZip = Convert.ToString(dr["Internship_PostalCode"]);

                    // Like the guardian names, the contact name is " " when both parts are NULL,
                    // and no found-flag checks it.
                    AbsenceStatStudentObject.CompanyContact_Displayname = Convert.ToString(dr["Internship_Fullname"]);
                    AbsenceStatStudentObject.CompanyMobile = Convert.ToString(dr["Internship_ContactMobilePhone"]);
                    AbsenceStatStudentObject.CompanyMail = Convert.ToString(dr["Internship_ContactMail"]);
                    // The SQL turns a NULL company name into '', so CompanyFound is false exactly
                    // when no company name is stored.
                    AbsenceStatStudentObject.CompanyFound = !String.IsNullOrEmpty(AbsenceStatStudentObject.CompanyName);

                    // The SQL defaults missing coordinates to the text '0', so a student without a
                    // geocode row gets 0 for both latitude and longitude instead of an exception.
                    AbsenceStatStudentObject.GeoLat = Convert.ToDecimal(dr["Lat"]);
                    AbsenceStatStudentObject.GeoLng = Convert.ToDecimal(dr["Lng"]);

                    // When CPR display is off, SSN becomes an empty string and is never null.
                    AbsenceStatStudentObject.SSN = userVariableObject.ShowCPR ? Convert.ToString(dr["SSN"]) : "";
                    // A NULL age stays null rather than becoming 0.
                    AbsenceStatStudentObject.Age = !dr.IsNull("Age") ? Convert.ToInt32(dr["Age"]) : (int?)null;

                    // The column is aliased BirthDay in the SQL, and DataRow name lookup falls
                    // back to a case-insensitive match, so "Birthday" still finds it.
                    if (!dr.IsNull("Birthday"))
                    {
                        string Birthday = Convert.ToString(dr["Birthday"]);
                        try
                        {
                            var cultureInfo = System.Globalization.CultureInfo.InvariantCulture;
                            // The stored text must be exactly six digits: day, month and a
                            // two-digit year, with no separators, so "050312" parses as 5 March of
                            // a two-digit year 12. Any other shape throws.
                            AbsenceStatStudentObject.Birthday = DateTime.ParseExact(Birthday, "ddMMyy", cultureInfo);
                        }
                        catch (Exception)
                        {
                            // A parse failure is logged as a warning and Birthday is left unset;
                            // the rest of the mapping continues.
                            Global_asax.objEventLog.WriteEntry("(" + Global_asax.userManagement.GetActualAsyncMethodName("GetAbsenceStatStudent") + ") Birthday could not be passed;  username: " + AbsenceStatStudentObject.CurrentStudentLogin + "; SLI_ID: " + AbsenceStatStudentObject.CurrentSLI_ID + "; Birthday: " + Birthday, System.Diagnostics.EventLogEntryType.Warning);
                        }
                    }

                    // The same ShowMobilephoneStudent flag gates both the mobile number and the
                    // phone number.
                    AbsenceStatStudentObject.Mobile = userVariableObject.ShowMobilephoneStudent ? Convert.ToString(dr["MobilePhone"]) : "";
                    AbsenceStatStudentObject.Phone = userVariableObject.ShowMobilephoneStudent ? Convert.ToString(dr["PhoneNumber"]) : "";

                    AbsenceStatStudentObject.Email = Convert.ToString(dr["Email"]);

                    AbsenceStatStudentObject.Zipcode = Convert.ToString(dr["Zipcode"]);
                    AbsenceStatStudentObject.Place = Convert.ToString(dr["Place"]);

                    AbsenceStatStudentObject.SchoolCommunityHomeRoomNumber = Convert.ToString(dr["RoomNumber"]);
                    AbsenceStatStudentObject.SchoolCommunityHomeDepartment = Convert.ToString(dr["Department"]);
                    AbsenceStatStudentObject.SchoolCommunityHomeStartdate = !dr.IsNull("SchoolCommunityHomeStartDate") ? Convert.ToDateTime(dr["SchoolCommunityHomeStartDate"]) : (DateTime?)null;
                    AbsenceStatStudentObject.SchoolCommunityHomeEnddate = !dr.IsNull("SchoolCommunityHomeEndDate") ? Convert.ToDateTime(dr["SchoolCommunityHomeEndDate"]) : (DateTime?)null;
                    // A school community home counts as found only when both the department and
                    // the room number are non-empty.
                    AbsenceStatStudentObject.SchoolCommunityHomeFound = (!String.IsNullOrEmpty(AbsenceStatStudentObject.SchoolCommunityHomeDepartment) && !String.IsNullOrEmpty(AbsenceStatStudentObject.SchoolCommunityHomeRoomNumber));

                    AbsenceStatStudentObject.InternshipCategoryCode = Convert.ToString(dr["InternshipCategoryCode"]);
                    // Both access columns are read as dates, and NULL stays null.
                    AbsenceStatStudentObject.IndependentUseOfJobLog = !dr.IsNull("IndependentUseOfJobLog") ? Convert.ToDateTime(dr["IndependentUseOfJobLog"]) : (DateTime?)null;
                    AbsenceStatStudentObject.SearchableCV = !dr.IsNull("SearchableCV") ? Convert.ToDateTime(dr["SearchableCV"]) : (DateTime?)null;
                }

                // UNION ALL returns at most one Education row and one SchoolPeriod row per
                // matching Students row, and each is skipped when its start date is NULL. This
                // query matches on StudieNr, while the first query matched on SLI_ID_Student.
                sqlStr =
                    @"
    SELECT 
        'Education' AS Type,
        Current_Education AS Name,
        Current_Education_StartDate AS StartDate,
        Current_Education_EndDate AS EndDate
    FROM Students
    WHERE StudieNr = @StudentLogin AND Current_Education_StartDate IS NOT NULL

    UNION ALL

    SELECT 
        'SchoolPeriod' AS Type,
        NULL AS Name,
        Current_SchoolPeriod_StartDate AS StartDate,
        Current_SchoolPeriod_EndDate AS EndDate
    FROM Students
    WHERE StudieNr = @StudentLogin AND Current_SchoolPeriod_StartDate IS NOT NULL";

                using (SqlCommand comm = new SqlCommand(sqlStr, conn))
                {
                    comm.Parameters.AddWithValue("@StudentLogin", username);
                    DataSet ds = new DataSet();
                    var da = new SqlDataAdapter(comm);
                    da.Fill(ds);

                    // With no rows, the education and school-period fields keep whatever values
                    // the Student object starts with.
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        if (dr["Type"].ToString() == "Education")
                        {
                            // Defaults are set first: inactive, a start 100 years ago and an end
                            // of now. They are replaced only when CheckDate accepts both dates, so
                            // a row with one unusable date leaves the period inactive with these
                            // placeholder bounds.
                            AbsenceStatStudentObject.IsEducationActive = false;
                            AbsenceStatStudentObject.EducationStartDate = DateTime.Now.AddYears(-100);
                            AbsenceStatStudentObject.EducationEndDate = DateTime.Now;

                            // The lowercase column names resolve through the same case-insensitive
                            // DataRow lookup.
                            if (Global_asax.CheckDate(dr["startdate"]) && Global_asax.CheckDate(dr["enddate"]))
                            {
                                // The education name is set only inside this branch, so it stays
                                // unset whenever the dates are rejected.
                                AbsenceStatStudentObject.Education = Convert.ToString(dr["Name"]);
                                AbsenceStatStudentObject.EducationStartDate = Convert.ToDateTime(dr["StartDate"]);
                                AbsenceStatStudentObject.EducationEndDate = Convert.ToDateTime(dr["EndDate"]);
                                AbsenceStatStudentObject.IsEducationActive = true;
                            }
                        }
                        else if (dr["Type"].ToString() == "SchoolPeriod")
                        {
                            AbsenceStatStudentObject.IsSchoolPeriodActive = false;
                            AbsenceStatStudentObject.SchoolPeriodStartDate = DateTime.Now.AddYears(-100);
                            AbsenceStatStudentObject.SchoolPeriodEndDate = DateTime.Now;

                            if (Global_asax.CheckDate(dr["startdate"]) && Global_asax.CheckDate(dr["enddate"]))
                            {
                                AbsenceStatStudentObject.IsSchoolPeriodActive = true;
                                AbsenceStatStudentObject.SchoolPeriodStartDate = Convert.ToDateTime(dr["StartDate"]);
                                AbsenceStatStudentObject.SchoolPeriodEndDate = Convert.ToDateTime(dr["EndDate"]);
                            }
                        }
                    }
                }
            }

            return AbsenceStatStudentObject;
        }


        /// <summary>
        /// Synchronous entry point that returns null for an unknown login and otherwise returns the
        /// Student, enriched, as a StudentBase.
        /// </summary>
        public static StudentBase GetAbsenceStudent(string searchObject, UserVariables userVariableObject)
        {
            // Task.Run starts the async method on the thread pool, so its awaits do not need the
            // caller's synchronization context while this thread blocks on GetResult.
            var studentObject = Task.Run(async () => { return await GetAbsenceStatStudent(searchObject, userVariableObject); }).GetAwaiter().GetResult(); ;
            if (studentObject == null)
            {
                return null;
            }

            // The address is padded with one space on each side, so an empty address becomes two
            // spaces.
            studentObject.Address = " " + studentObject.Address + " ";
            // The portrait is looked up by the login stored on the object, which equals
            // searchObject.
            studentObject.ImageUrl = Global_asax.userManagement.GetImage(ELDANOR.Common.PictureTypes.Portrait, studentObject.CurrentStudentLogin, true);

            // These dates overwrite the ones the second query set. IsEducationActive and
            // IsSchoolPeriodActive keep the values computed there, so the flags and the dates can
            // come from different sources.
            var educationPeriod = ReportIntervalGenerator.EducationPeriod(SqlUtils.GetConnection(), searchObject);
            studentObject.EducationStartDate = educationPeriod.FromDate;
            studentObject.EducationEndDate = educationPeriod.ToDate;

            var schoolPeriod = ReportIntervalGenerator.SchoolPeriod(SqlUtils.GetConnection(), searchObject);
            studentObject.SchoolPeriodStartDate = schoolPeriod.FromDate;
            studentObject.SchoolPeriodEndDate = schoolPeriod.ToDate;

            return studentObject;
        }
    }
}
