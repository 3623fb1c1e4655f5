/*
 * Holds one site's web configuration as a flat bag of settable properties, each starting from a
 * default given in its initializer. The defaults include empty strings for most text, true for
 * several display and authentication switches, and false or zero for every license flag and ID.
 * The only derived member is ParkingLicense, which is read back from five other flags. The class
 * has no methods, so nothing is validated or loaded here; a new instance keeps these defaults
 * until other code assigns values. Two nested types carry per-provider single sign-on settings and
 * absence page refresh timings.
 */
using System;
using System.Collections.Generic;
using ZXing;
using ELDANOR.Common;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Models.DigitalPost;
using ELDANOR.Data.Models.Exam;

namespace FenvoRo
{
    public partial class WebSettings
    {

        /// <summary>
        /// Errors start as empty strings rather than null, so callers can test for an error with a
        /// plain emptiness check before anything has been set.
        /// </summary>
        public string LicenseError { get; set; } = "";
        public string ErrorMessage { get; set; } = "";
        public string LogoFileName { get; set; } = "/logo.png";
        public string CustomCSS { get; set; } = "";
        /// <summary>
        /// By default national numbers have a minimum and maximum length of 8, so the national
        /// range is a single length, while international numbers span 8 to 11; whether the bounds
        /// are inclusive depends on the code that reads them.
        /// </summary>
        public int SMSMinNationalNumberLength { get; set; } = 8;
        public int SMSMaxNationalNumberLength { get; set; } = 8;
        public int SMSMinInternationalNumberLength { get; set; } = 8;
        public int SMSMaxInternationalNumberLength { get; set; } = 11;
        /// <summary>
        /// A new instance defaults to the da_DK member of LanguageTypes until a stored value is
        /// assigned.
        /// </summary>
        public LanguageTypes LanguageID { get; set; } = LanguageTypes.da_DK;
        public string DefaultDomain { get; set; } = "";
        public string HostHeaderName { get; set; } = "";
        /// <summary>
        /// Texts shown to users come in pairs with a DK and a US suffix, one per language, and each
        /// starts empty.
        /// </summary>
        public string USMHomePageTitleDK { get; set; } = "";
        public string USMHomePageTitleUS { get; set; } = "";
        public string SMSWelComeMessageDK { get; set; } = "";
        public string SMSWelComeMessageUS { get; set; } = "";
        public string HeadLineDK { get; set; } = "";
        public string HeadLineUS { get; set; } = "";
        public string SchoolName { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public string Address { get; set; } = "";
        public string SupportMail { get; set; } = "";
        public string PhoneNumber { get; set; } = "";
        public bool UseHtmlForSupport { get; set; }
        public string HtmlCodeForSupportDK { get; set; } = "";
        public string HtmlCodeForSupportUK { get; set; } = "";
        public bool AllowCustomTextInSMSAlert { get; set; }
        public bool SendPushOnSMSAlert { get; set; }
        public string PasswordPolicyDescriptionDK { get; set; } = "";
        public string PasswordPolicyDescriptionUS { get; set; } = "";
        /// <summary>
        /// The length limits hold values of 8 and 16 even though RequireMinimumLength and
        /// RequireMaximumLength default to false, so reading a limit does not tell whether it is
        /// switched on.
        /// </summary>
        public int MinimumPasswordLength { get; set; } = 8;
        public int MaximumPasswordLength { get; set; } = 16;
        public bool DoNotContainFirstName { get; set; }
        public bool DoNotContainLastName { get; set; }
        public bool DoNotContainUsername { get; set; }
        public bool RequireNonAlphaNumeric { get; set; }
        public bool RequireNumeric { get; set; }
        public bool RequireAlpha { get; set; }
        public bool OnlyUKLetters { get; set; }
        public bool RequireCapitalAndNonCapital { get; set; }
        public bool RequireMinimumLength { get; set; }
        public bool RequireMaximumLength { get; set; }
        public bool IgnoreADLockout { get; set; }
        /// <summary>
        /// Defaults to 0, as does every int here that has no initializer.
        /// </summary>
        public int RequireAtLeast { get; set; }
        /// <summary>
        /// Group names start empty rather than null, which lets membership checks compare against
        /// them without a null test.
        /// </summary>
        public string AbsenceIgnoreSearchRestrictionsGroup { get; set; } = "";
        public string AbsenceAdminGroup { get; set; } = "";
        public string AbsenceStatHeadmasterGroup { get; set; } = "";
        public string AbsenceStatCounselorGroup { get; set; } = "";
        public string AbsenceStatStandardGroup { get; set; } = "";
        public string AbsenceStatTeacherGroup { get; set; } = "";
        public bool AbsenceShowWeekends { get; set; }
        /// <summary>
        /// These display switches default to true, unlike most bools in the class, which start
        /// false.
        /// </summary>
        public bool AbsenceShowEmptyDay { get; set; } = true;
        public bool AbsenceSetStudentReason { get; set; }
        public string AbsenceRegisterGroup { get; set; } = "";
        public bool Absence_ShowLegal { get; set; } = true;
        public bool Absence_ShowIllegal { get; set; } = true;
        public bool Absence_ShowLate { get; set; } = true;
        /// <summary>
        /// With no initializer this holds the enum member whose value is 0.
        /// </summary>
        public CalculationView AbsenceDefaultCalculationView { get; set; }
        public string AbsenceAllowFutureRegistrationsGroup { get; set; } = "";
        public string AbsenceAllowExcludeCourseForeverGroup { get; set; } = "";
        public bool AbsenceAllowEditAdminNotes { get; set; }
        public bool AbsenceAdmin_OverwriteStudentReason { get; set; }
        public bool AbsenceAdmin_OverwriteAutomatic { get; set; }
        public bool AbsenceAdmin_OverwriteManual { get; set; }
        /// <summary>
        /// Defaults to 45; the unit is set by the code that consumes it.
        /// </summary>
        public int AbsenceLessonLength { get; set; } = 45;
        public bool ShowPicturePrivacySetting { get; set; }
        public int AppSelfieDomainAccounts_ID { get; set; }
        public bool AppSelfieAutoApprovePictures { get; set; }
        public string AppSelfieUNC { get; set; } = "";
        public string AppSelfieAccessGroup { get; set; } = "";
        public bool PhotoBoothClearTextSSN { get; set; }
        public bool SavePicturesWithSSN { get; set; }
        public string PhotoBoothAccessGroup { get; set; } = "";
        public int AppForceLanguage { get; set; }
        /// <summary>
        /// Unlike most strings here, this and AppPrivacyPolicyUrl have no initializer and so start
        /// as null, so readers must handle null as well as empty.
        /// </summary>
        public string AppForceLanguageCulture { get; set; }
        public string AppPrivacyPolicyUrl { get; set; }
        /// <summary>
        /// The default grade view is 1, not the 0 an uninitialized int would give.
        /// </summary>
        public int AppDefaultGradeView { get; set; } = 1;
        public string AppGradeColumns { get; set; } = "";
        public string AppNewsADGroup { get; set; } = "";
        public int WelcomeSettings_ID { get; set; }
        public bool SmsCsvShowOnFrontPage { get; set; }
        public string SchoolInfoGroup { get; set; } = "";
        public bool ShowPrivateMail { get; set; } = true;
        public bool ShowPrivatePhone { get; set; } = true;
        public bool ShowPrivateMobilePhone { get; set; } = true;
        public bool ShowWorkPhone { get; set; } = true;
        public bool ShowWorkMobilePhone { get; set; } = true;
        public bool ShowAllowNeverReceiveSMS { get; set; } = true;
        /// <summary>
        /// Each WebSettings instance creates its own LicenseManager, so two instances never start
        /// out sharing one.
        /// </summary>
        public LicenseManager LicenseManager { get; set; } = new LicenseManager();
        public string SMSAccessGroup { get; set; } = "";
        /// <summary>
        /// Defaults to 2, a count of days as the name puts it.
        /// </summary>
        public int SMSLogViewDaysBack { get; set; } = 2;
        public string SMSLogAccessGroup { get; set; } = "";
        public string EmployeeSick_Statistics_Group { get; set; } = "";
        /// <summary>
        /// No initializer, so this stays null until assigned; the same holds for
        /// AbsenceWebSettingItem.
        /// </summary>
        public DomainAccount ExamDomainAccount { get; set; }
        public string SickEmployee_Admin { get; set; } = "";
        public string GlobalAdmin { get; set; } = "";
        public string WelcomeAdmin { get; set; } = "";
        public string SmsCsvAdmin { get; set; } = "";
        public string ConsentAdmin { get; set; } = "";
        public string ConsentViewAll { get; set; } = "";
        public string LinkCollectionAdmin { get; set; } = "";
        public string ExamUNC { get; set; } = "";
        /// <summary>
        /// The list is created empty per instance, so callers can add to it without a null check.
        /// </summary>
        public List<ExamEditorGroup> ExamEditorGroups { get; set; } = new List<ExamEditorGroup>();
        /// <summary>
        /// This is a public field, not a property, so reflection through GetProperties and any
        /// binding that only looks at properties will not see it.
        /// </summary>
        public DownloadOptions DigitalPostDownloadOptions;
        public int DigitalPostSettings_ID { get; set; }
        public string DigitalPostAccessGroup { get; set; } = "";
        public int ScriveSettings_ID { get; set; }
        public string Scrive_AccessToken { get; set; } = "";
        public int Scrive_Enviroment { get; set; }
        public bool Scrive_dkMitID { get; set; }
        public bool Scrive_dkMitIDErhverv { get; set; }
        public bool RestrictDKMitIDLoginToPwdChange { get; set; }
        public bool SetSSO { get; set; }
        /// <summary>
        /// Starts as an empty list; each entry is one ssoSetting, defined below.
        /// </summary>
        public List<ssoSetting> ssoSettings { get; set; } = new List<ssoSetting>();

        /// <summary>
        /// Both authentication modes default to true, so a fresh instance offers both until one is
        /// switched off.
        /// </summary>
        public bool Auth_WIA { get; set; } = true;
        public bool Auth_Forms { get; set; } = true;
        public bool ShowRememberMe { get; set; }
        public bool ShowLogoOnLogin { get; set; } = true;
        /// <summary>
        /// Uses the ZXing BarcodeFormat enum, defaulting to CODABAR.
        /// </summary>
        public BarcodeFormat BarcodeFormat { get; set; } = BarcodeFormat.CODABAR;
        public bool UseUMSToChangePassword { get; set; } = true;
        public int CustomerID { get; set; }
        /// <summary>
        /// Another string with no initializer, so it starts null, unlike the empty-string defaults
        /// around it.
        /// </summary>
        public string LicenseKeyCompanyName { get; set; }
        public int LicenseKeys_ID { get; set; }
        public int UMSWebGeneralSettings_ID { get; set; }
        /// <summary>
        /// License flags are plain bools that all default to false, so a fresh instance reports no
        /// license until they are set.
        /// </summary>
        public bool ActivityWebLicense { get; set; }
        public bool SMSLicense { get; set; }
        public bool MergeListLicense { get; set; }
        public bool CPLicense { get; set; }
        public bool CSPLicense { get; set; }
        public bool GCLicense { get; set; }
        public bool GULicense { get; set; }
        public bool MULicense { get; set; }
        public bool DisableEnableLicense { get; set; }
        public bool SMSServerChangePasswordLicense { get; set; }
        public bool SMSServerSkemaLicense { get; set; }
        public bool WebSchemaLicense { get; set; }
        public bool TimeTableHomeworkLicense { get; set; }
        public bool PowerSaveLicense { get; set; }
        public bool Office365SharePointSyncLicense { get; set; }
        public bool Office365UMSSharePointPortalLicense { get; set; }
        public bool OneNoteClassNotebookLicense { get; set; }
        public bool SMSSubscriptionLicense { get; set; }
        public bool InternetBlockLicense { get; set; }
        public bool KioskModeLicense { get; set; }
        public bool UserInfoLicense { get; set; }
        public bool CSVExportLicense { get; set; }
        public bool GradesLicense { get; set; }
        public bool ExamLicense { get; set; }
        public bool AbsenceLicense { get; set; }
        public bool AbsenceExtendedLicense { get; set; }
        public bool AbsenceCardsLicense { get; set; }
        public bool SMSWelcomeLicense { get; set; }
        public bool LinksLicense { get; set; }
        public bool WelcomeLicense { get; set; }
        public bool PhotoBoothLicense { get; set; }
        public bool ExportUserInfoToAdminSystemLicense { get; set; }
        public bool SMSWebserviceLicense { get; set; }
        public bool ITRulesLicense { get; set; }
        public bool SLI { get; set; }
        public bool UNISync { get; set; }
        public bool QrAttendance { get; set; }
        public bool ExtendedMunicipalityAccess { get; set; }
        public bool edComLicense { get; set; }
        public bool DocuNoteLicense { get; set; }
        public bool ConsentModuleLicense { get; set; }
        public bool Scrive_eID_HubLicense { get; set; }
        public bool AppBasicLicense { get; set; }
        public bool AppAbsenceLicense { get; set; }
        public bool StudentCardLicense { get; set; }
        public bool EmployeeSickLicense { get; set; }
        public bool ReindexLicense { get; set; }
        public bool SafeticketLicense { get; set; }
        public bool BossLicense { get; set; }
        public bool PaperCutLicense { get; set; }
        public bool ElbekOfVejrup_FagsystemLicense { get; set; }
        public bool BibliomatikLicense { get; set; }
        public bool StudyQuizLicense { get; set; }
        public bool GoogleAppsDriveSyncLicense { get; set; }
        public bool WebservicesDataExportLicense { get; set; }
        public bool SMSAlertLicense { get; set; }
        public bool MIRETIALicense { get; set; }
        public bool COPARKLicense { get; set; }
        public bool ParkZoneLicense { get; set; }
        public bool CityParkingLicense { get; set; }
        public bool QParkLicense { get; set; }
        /// <summary>
        /// Read-only and computed on each read: true when any of the five flags above is true. For
        /// example, only QParkLicense set gives true, and all five false gives false. It has no
        /// setter, so it cannot be assigned directly.
        /// </summary>
        public bool ParkingLicense { get { return MIRETIALicense || COPARKLicense || ParkZoneLicense || CityParkingLicense || QParkLicense; } }
        public bool ssoLicense { get; set; }
        public bool AppleSchoolManager { get; set; }
        public bool STILSettings { get; set; }
        public bool SMSGuardianLicense { get; set; }
        public bool DigitalPostLicense { get; set; }
        public bool SMSAllowInternationalNumber { get; set; }
        public bool ValidSMSSettings { get; set; }
        public bool UsesLessonsNumbers { get; set; }
        public AbsenceWebSetting AbsenceWebSettingItem { get; set; }
        public SSO.LoginFrom UseLoginFrom { get; set; }
        public bool UMSWebRightsForceShow { get; set; }
        public bool AlwaysResetPasswordInAD { get; set; }
        // The groups whose members get the kiosk, power-save, group folders, SMS news and my-info picture, and the values the log-in gives the user
        public string KioskModeGroup { get; set; } = "";
        public string PowersaveGroup { get; set; } = "";
        public string GroupFoldersGroup { get; set; } = "";
        public string Subscription_SendNewsGroup { get; set; } = "";
        public string UserInfoSelfieEnabledGroup { get; set; } = "";
        public string Kiosk_AllowPasswordChangeGroup { get; set; } = "";
        /// <summary>
        /// Defaults to 0 and, like the two flags after it, has no rule enforced here.
        /// </summary>
        public int CSP_MaxUsers { get; set; }
        public bool CSP_ShowChangePasswordAtNextLogon { get; set; }
        public bool CSP_ForceChangePasswordAtNextLogon { get; set; }
        public bool KioskSSNClearText { get; set; }
        /// <summary>
        /// Field-visibility switches default to false, so nothing is shown until enabled.
        /// </summary>
        public bool ShowMobilephoneStudent { get; set; }
        public bool ShowMobilephoneEmployee { get; set; }
        public bool ShowWorkphoneEmployee { get; set; }
        public bool ShowWorkmobilephoneEmployee { get; set; }
        public bool ShowUniLoginEmployees { get; set; }
        public bool ShowUniLoginStudents { get; set; }
        public bool ShowEmployeeSSN { get; set; }
        public bool ShowCPR { get; set; }
        public bool ShowBirthdayEmployees { get; set; }
        public bool ShowBirthdayStudents { get; set; }
        public bool ShowUPN { get; set; }
        public bool ShowStudentPictures { get; set; }
        public bool ShowEmployeePictures { get; set; }
        public bool Subscription_ShowNews { get; set; }
        public bool Subscription_ShowTimeTable { get; set; }
        public bool Subscription_ShowTimeTableChanges { get; set; }
        public bool Subscription_ShowGrades { get; set; }
        /// <summary>
        /// Defaults to -1 rather than 0, so an unset value can be told apart from 0.
        /// </summary>
        public int UserinfoMailSetting { get; set; } = -1;
        public bool AllowEmployeesToChangeAbsenceStatus { get; set; }


        /// <summary>
        /// Only this nested type carries the Serializable attribute; AbsenceWebSetting below does
        /// not.
        /// </summary>
        [Serializable]
        public class ssoSetting
        {
            public int ID { get; set; }
            public string Description { get; set; } = "";
            public string Name { get; set; } = "";
            public string SingleSignOnServiceUrl { get; set; } = "";
            public string SingleLogoutServiceUrl { get; set; } = "";
            public bool SignAuthnRequest { get; set; }
            public bool WantSAMLResponseSigned { get; set; }
            public bool WantAssertionSigned { get; set; }
            public bool WantAssertionEncrypted { get; set; }
            /// <summary>
            /// File-name strings default to empty rather than null.
            /// </summary>
            public string PartnerCertificateFile { get; set; } = "";
            public SSO.SSOTypes SSOType { get; set; } = SSO.SSOTypes.SAML2;
            public bool ForcedLogin { get; set; }
            public bool Enabled { get; set; } = true;
            public string LocalCertificateFile { get; set; } = "";
            /// <summary>
            /// The password is kept as a plain string property next to the file name it belongs to.
            /// </summary>
            public string LocalCertificatePassword { get; set; } = "";
        }
        /// <summary>
        /// Holds two refresh values, 60 and 15 by default; their units are set by the code that
        /// reads them.
        /// </summary>
        public class AbsenceWebSetting
        {
            public int ID { get; set; }
            /// <summary>
            /// The timer default of 60 is four times the default deadzone of 15.
            /// </summary>
            public int RefreshTimer { get; set; } = 60;
            public int RefreshDeadzone { get; set; } = 15;
        }

    }
}
