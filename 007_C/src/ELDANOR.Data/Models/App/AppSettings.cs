/*
 * Shapes what the app receives in two cases: the settings bundle returned with a token after
 * log-in, and the public settings shown before log-in. AppSettings nests the menu order, push hub
 * settings, licence numbers, version strings, sick-call settings and a flattened view of the
 * logged-in user. PublicSettings carries the forced language, translations, theme and the log-in
 * methods on offer. Every type here is a property bag with no behaviour of its own.
 */
using System.Collections.Generic;
using ELDANOR.Common.SSO;
using ELDANOR.Data.Models.Absence;

namespace ELDANOR.Data.Models.App
{
    /// <summary>What the app gets at log-in and when it asks for its settings.</summary>
    public class AppSettings
    {
        /// <summary>
        /// Each MenuType carries its own SortOrder, so a menu's position in this list and its
        /// SortOrder can differ, and nothing here sorts the list.
        /// </summary>
        public List<MenuType> AppMenuListOrder { get; set; }
        public AppPushSettings PushSettings { get; set; }
        public List<int> Licenses { get; set; }
        public string DatabaseVersion { get; set; }
        public string UmsVersion { get; set; }
        public string UmsDataVersion { get; set; }
        public int BarcodeFormat { get; set; }
        public string PrivacyPolicyUrl { get; set; }
        public AbsenceCallInSickSettings AbsenceCallInSickSettings { get; set; }
        public UserVariablesApp UserVariables { get; set; }
    }

    /// <summary>The answer to a log-in: the app's token and its settings.</summary>
    public class AppLoginItem
    {
        /// <summary>
        /// Paired with AppSettings, so a single answer both gives the token and configures the app.
        /// </summary>
        public string Token { get; set; }
        public AppSettings AppSettings { get; set; }
    }

    /// <summary>A menu of the app the user has, in the user's order.</summary>
    public class MenuType
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int SortOrder { get; set; }
    }

    /// <summary>The notification hub the app registers its device with, and the tags it listens to.</summary>
    public class AppPushSettings
    {
        public string HubName { get; set; }
        public string HubConnectionString { get; set; }
        /// <summary>
        /// Starts as an empty list, so an answer without tags serializes as an empty array unless a
        /// caller sets it to null.
        /// </summary>
        public List<string> Tags { get; set; } = new List<string>();
    }

    /// <summary>The app's colours.</summary>
    public class AppTheme
    {
        public string ColorPrimary { get; set; }
        public string ColorSecondary { get; set; }
    }

    /// <summary>What the app shows before log-in.</summary>
    public class PublicSettings
    {
        public int ForceLanguage { get; set; }
        public string ForceLanguageCulture { get; set; }
        public string DatabaseVersion { get; set; }
        public string UmsDataVersion { get; set; }
        public string UmsFrontendVersion { get; set; }
        /// <summary>
        /// This is a two-level lookup from string keys to texts, and the type does not fix which
        /// level is the language.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> Translations { get; set; }
        public AppTheme Theme { get; set; }
        public LoginFrom UseLoginFrom { get; set; }
        /// <summary>
        /// Each log-in option is its own flag and is read independently, so combinations among
        /// these flags are not constrained here.
        /// </summary>
        public bool Scrive_dkMitID { get; set; }
        public bool Scrive_dkMitIDErhverv { get; set; }
        public bool RestrictDKMitIDLoginToPwdChange { get; set; }
        public bool LoginWithAD { get; set; }
        public bool LoginWithAzureAD { get; set; }
        public bool AllowUCS2 { get; set; }
    }

    /// <summary>A timetable the user may see besides the own (a row of UserVariables.SchemaActive).</summary>
    public class SchemaActive
    {
        public string Login { get; set; }
        public string DisplayName { get; set; }
    }

    /// <summary>The logged-in user as the app reads it.</summary>
    public class UserVariablesApp
    {
        public bool AbsenceRegisterGroup { get; set; }
        public bool AbsenceAllowFutureRegistrationsGroup { get; set; }
        public string UserName { get; set; }
        public string Domain { get; set; }
        public bool ShowITRule { get; set; }
        public bool AcceptedITRule { get; set; }
        public bool smsSendCopyChecked { get; set; }
        public bool smsAllowReplyChecked { get; set; }
        /// <summary>
        /// Each location is a value and text pair taken from LstItem.
        /// </summary>
        public List<LstItem> SMSAlertLocations { get; set; }
        public bool Subscription_SendNews { get; set; }
        public bool Subscription_ShowGrades { get; set; }
        public bool Subscription_ShowNews { get; set; }
        public bool Subscription_ShowTimeTable { get; set; }
        public bool Subscription_ShowTimeTableChanges { get; set; }
        public List<Link> Links { get; set; }
        public bool ShowPrivateMail { get; set; }
        public bool ShowPrivateMobilePhone { get; set; }
        public bool ShowWorkMobilePhone { get; set; }
        public bool ShowPrivatePhone { get; set; }
        public bool ShowWorkPhone { get; set; }
        public bool ShowAllowNeverReceiveSMS { get; set; }
        public bool ShowPicturePrivacySetting { get; set; }
        public bool HasParking { get; set; }
        public LoginFrom LoginFrom { get; set; }
        /// <summary>
        /// Unlike LoginFrom this is nullable, so a user can have no provider, while LoginFrom
        /// always holds a value (the enum's zero member when unset).
        /// </summary>
        public LoginProvider? LoginProvider { get; set; }
        public int WebSiteID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ExternalLoginID { get; set; }
        public string FullNameDisplay { get; set; }
        public string DomainFromLogin { get; set; }
        public bool FoundInUMSDB { get; set; }
        public string ExternalID { get; set; }
        /// <summary>
        /// The property shares its name with its element type. Each entry is a timetable the user
        /// may view besides their own.
        /// </summary>
        public List<SchemaActive> SchemaActive { get; set; }
    }
}
