/*
 * Reads every site configuration row and turns each one into a settings object with licensing
 * applied. LoadWebsiteSettings fills a DataSet from PAP_Settings, with the license company name
 * joined in, and maps each row's columns onto fields. For each row it normalises the SQL filter
 * fragment, picks a logo file, decrypts the row's license key on the shared connection and records
 * which modules are licensed. ResolveEnum turns the stored interval code into a ReportInterval,
 * and ResolveLogoPath supplies a default logo name.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Web;
using Microsoft.Data.SqlClient;
using System.Data;
using ELDANOR.Data.Controllers;
using System.Threading.Tasks;
using GuardianMVC.Providers;
using Microsoft.Win32;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Controllers.Absence.Generators;
using System.Data.Common;
using GuardianMVC.Utils;
using ELDANOR.Common;

namespace GuardianMVC.Models.Settings
{
    public class WebsiteSettings
    {

        public string LicenseError = "";
        public string ErrorMessage = "";
        public int LicenseKeys_ID;
        public string LicenseKeyCompanyName = "";
        public bool AbsenceLicense;
        public bool AbsenceExtendedLicense;
        public bool GradesLicense;
        public LanguageTypes LanguageID;

        /* Properties to load from the database */
        string logoFileName = "";
        /// <summary>
        /// Returns the stored name, or logo.png when the stored name is empty.
        /// </summary>
        public string LogoFileName { get
            {
                return ResolveLogoPath(logoFileName);
            }
            set
            {
                logoFileName = value;
            }
        }
        public bool AbsenceShowLegal = true;
        public bool AbsenceShowIllegal = true;
        public bool AbsenceShowLate = true;
        public int Mail_ID;
        public string DefaultDomain = "";
        public string HostHeaderName = "";
        public string USMHomePageTitleDK = "";
        public string USMHomePageTitleUS = "";
        public string HeadLineDK = "";
        public string HeadLineUS = "";
        public string SchoolURL = "";
        public string DisplayName = "";
        public string Address = "";
        public string SupportMail = "";
        public string PhoneNumber = "";
        public string ReportLegalNotice = "";
        public bool UseCPR = true;
        public string ViewAllUsersDBField;
        /// <summary>
        /// After loading, this always begins with "and" in any letter case, and a blank column
        /// becomes And (1 = 1), so the fragment can follow other conditions.
        /// </summary>
        public string SQLSentence = "";
        public ReportInterval ReportInterval;
        public ReportIntervalEnum ReportIntervalEnum;
        public bool ShowImages = true;
        public bool ShowStudentsAsPupil;
        public bool LanguageCenterFeatures;

        /// <summary>
        /// Only the exact empty string is replaced. For example, "" gives logo.png and "school.png"
        /// comes back unchanged, while null passes through as null.
        /// </summary>
        private string ResolveLogoPath(string path) 
        {
            if (path != "")
            {
                return path;
            }
            return "logo.png";
        }
        
        public static async Task<List<WebsiteSettings>> LoadWebsiteSettings()
        {
            // This one connection serves the settings query and every license decryption in the
            // loop. It is closed after all rows are processed.
            SqlConnection sqlc = SQLFunctions.Connect();
            string sql = @"
Select PAP_Settings.*
, IsNull((Select CompanyName From LicenseKeys Where ID = PAP_Settings.LicenseKeys_ID), '') As CompanyName
From PAP_Settings 
Order By HostHeaderName
";
            DataSet theSite = new DataSet();
            // A failing query is logged here instead of being rethrown, and execution continues to
            // the row check below.
            try
            {
                SqlCommand comm = new SqlCommand(sql, sqlc);
                SqlDataAdapter sda = new SqlDataAdapter(comm);
                sda.Fill(theSite);
            }
            catch (System.Exception ex)
            {
                LogUtil.Write2Log(string.Join(",", ex), System.Diagnostics.EventLogEntryType.Error);
            }


            // Zero configuration rows stops the load with an exception, so callers never receive
            // an empty list.
            if (theSite.Tables[0].Rows.Count == 0)
            {
                throw new System.Exception("Website could not be loaded - no rows found in pap_settings.");
            }

            var myWebsettings = new List<WebsiteSettings>();

            foreach (DataRow dr in theSite.Tables[0].Rows)
            {
                // Text and flag columns are cast directly, so a NULL in any of them throws; only
                // ViewAllUsersDBField maps NULL to null. SchoolURL comes from the SchoolName
                // column, and ReportInterval is resolved with an empty user.
                WebsiteSettings currentWebSetting = new WebsiteSettings
                {
                    LanguageID = (LanguageTypes)dr["LanguageID"],
                    DefaultDomain = (string)dr["DefaultDomain"],
                    HostHeaderName = (string)dr["HostHeaderName"],
                    USMHomePageTitleDK = (string)dr["USMHomePageTitleDK"],
                    USMHomePageTitleUS = (string)dr["USMHomePageTitleUS"],
                    HeadLineDK = (string)dr["HeadLineDK"],
                    HeadLineUS = (string)dr["HeadLineUS"],
                    SchoolURL = (string)dr["SchoolName"],
                    DisplayName = (string)dr["DisplayName"],
                    Address = (string)dr["Address"],
                    SupportMail = (string)dr["SupportMail"],
                    PhoneNumber = (string)dr["PhoneNumber"],
                    ViewAllUsersDBField = dr["ViewAllUsersDBField"] == DBNull.Value ? null : (string)dr["ViewAllUsersDBField"],
                    ReportLegalNotice = (string)dr["LegalNotice"],
                    SQLSentence = string.IsNullOrWhiteSpace(dr["SQLSentence"].ToString()) ? "And (1 = 1)" : dr["SQLSentence"].ToString(),
                    ShowStudentsAsPupil = (bool)dr["ShowStudentsAsPupil"],
                    AbsenceShowIllegal = (bool)dr["Absence_ShowIllegal"],
                    AbsenceShowLate = (bool)dr["Absence_ShowLate"],
                    AbsenceShowLegal = (bool)dr["Absence_ShowLegal"],
                    UseCPR = (bool)dr["AllowCPR"],
                    ShowImages = (bool)dr["ShowImages"],
                    LanguageCenterFeatures = (bool)dr["LanguageCenter"],
                    ReportIntervalEnum = (ReportIntervalEnum)dr["TimeIntervalForCalculation"],
                    ReportInterval = ResolveEnum((ReportIntervalEnum)dr["TimeIntervalForCalculation"], "")
                };

                // Make sure SQLSentence starts with "And"
                if (!string.IsNullOrWhiteSpace(currentWebSetting.SQLSentence) && !currentWebSetting.SQLSentence.ToLower().StartsWith("and"))
                {
                    // For example, a stored fragment Template = 'A' becomes And Template = 'A'.
                    // Because the check ignores case, a fragment that already starts with AND
                    // stays as it is.
                    currentWebSetting.SQLSentence = "And " + currentWebSetting.SQLSentence;
                }


                // Mail_ID stays 0 when the column is NULL.
                if (dr["Mail_ID"] != DBNull.Value)
                {
                    currentWebSetting.Mail_ID = (int)dr["Mail_ID"];
                }
                // A Logo_Custom.png in Content\assets\logo, one level above the private bin path,
                // overrides the database choice. The stored name is used only if its file exists
                // there; otherwise the name stays empty and the getter returns logo.png.
                if (File.Exists(AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + "\\..\\Content\\assets\\logo\\Logo_Custom.png"))
                {
                    currentWebSetting.LogoFileName = "Logo_Custom.png";
                }
                else if (!string.IsNullOrEmpty((string)dr["LogoFileName"]))
                {
                    
                    if (File.Exists(AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + "\\..\\Content\\assets\\logo\\" + dr["LogoFileName"]))
                    {
                        currentWebSetting.LogoFileName = (string)dr["LogoFileName"];
                    }
                }

                LicenseManager license = new LicenseManager();
                currentWebSetting.LicenseKeyCompanyName = dr["CompanyName"].ToString();
                // A NULL key ID leaves LicenseKeys_ID at 0, and decryption runs with ID 0.
                if (dr["LicenseKeys_ID"] != DBNull.Value)
                {
                    currentWebSetting.LicenseKeys_ID = (int)dr["LicenseKeys_ID"];

                    await license.Decrypt(sqlc, currentWebSetting.LicenseKeys_ID);
                }
                else
                {
                    await license.Decrypt(sqlc, 0);
                }

                // An expired key aborts the whole load, not just this row, and the license text
                // becomes the exception message.
                if (license.ExceptionCode == ELDANOR.ELDANORExceptionCode.LicenseKeyExceptionKeyIsExpired)
                {
                    throw new System.Exception(license.LicenseInfoStr);
                }


                currentWebSetting.AbsenceLicense = license.DoesLicenseExist(ELDANOR.Licenses.LicenseTypes.AbsenceModule);
                currentWebSetting.AbsenceExtendedLicense = license.DoesLicenseExist(ELDANOR.Licenses.LicenseTypes.AbsenceModuleExtendedVersion);

                /* Grades */
                currentWebSetting.GradesLicense = license.DoesLicenseExist(ELDANOR.Licenses.LicenseTypes.Grades);

                // For example, a company name N gives "N - " followed by the license text. A blank
                // name, or a row with no key ID, logs the license text alone.
                string companyNameString = string.IsNullOrWhiteSpace(currentWebSetting.LicenseKeyCompanyName)
                    ? "" : currentWebSetting.LicenseKeyCompanyName + " - ";


                LogUtil.Write2Log((currentWebSetting.LicenseKeys_ID == 0 ? "" : companyNameString) + license.LicenseInfoStr
                    , System.Diagnostics.EventLogEntryType.Information);

                myWebsettings.Add(currentWebSetting);
            }
            sqlc.Close();
            return myWebsettings;

        }
        /// <summary>
        /// Maps a stored interval code to a ReportInterval. The education period, school period and
        /// current semester cases each open a fresh connection for the generator, and the first two
        /// also pass user. Any unlisted code falls back to the last 30 days.
        /// </summary>
        public static ReportInterval ResolveEnum(ReportIntervalEnum intervalEnum, string user)
        {
            switch (intervalEnum)
            {
                case ReportIntervalEnum.Everything:
                    return ReportIntervalGenerator.Everything;
                case ReportIntervalEnum.ThisMonth:
                    return ReportIntervalGenerator.ThisMonth;
                case ReportIntervalEnum.LastMonth:
                    return ReportIntervalGenerator.LastMonth;
                case ReportIntervalEnum.Last7Days:
                    return ReportIntervalGenerator.Last7Days;
                case ReportIntervalEnum.Last30Days:
                    return ReportIntervalGenerator.Last30Days;
                case ReportIntervalEnum.Last8Weeks:
                    return ReportIntervalGenerator.Last8Weeks;
                case ReportIntervalEnum.EducationPeriod:
                    return ReportIntervalGenerator.EducationPeriod(SQLFunctions.Connect(), user);
                case ReportIntervalEnum.SchoolPeriod:
                    return ReportIntervalGenerator.SchoolPeriod(SQLFunctions.Connect(), user);
                case ReportIntervalEnum.CurrentSemester:
                    return ReportIntervalGenerator.CurrentSemester(SQLFunctions.Connect());
                default:
                    return ReportIntervalGenerator.Last30Days;
            }
        }

    }
}
