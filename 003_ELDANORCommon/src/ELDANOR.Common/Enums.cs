using System.ComponentModel;

namespace ELDANOR.Common
{
    public enum AdsUserFlags
    {
        Script = 1,
        AccountDisabled = 2,
        HomeDirectoryRequired = 8,
        AccountLockedOut = 16,
        PasswordNotRequired = 32,
        PasswordCannotChange = 64,
        EncryptedTextPasswordAllowed = 128,
        TempDuplicateAccount = 256,
        NormalAccount = 512,
        InterDomainTrustAccount = 2048,
        WorkstationTrustAccount = 4096,
        ServerTrustAccount = 8192,
        PasswordDoesNotExpire = 65536,
        MnsLogonAccount = 131072,
        SmartCardRequired = 262144,
        TrustedForDelegation = 524288,
        AccountNotDelegated = 1048576,
        UseDesKeyOnly = 2097152,
        DontRequirePreauth = 4194304,
        PasswordExpired = 8388608,
        TrustedToAuthenticateForDelegation = 16777216,
        NoAuthDataRequired = 33554432
    }

    public enum Barcodes
    {
        [Description("Codabar")]
        Codabar = 2,
        [Description("Code 11")]
        Code11 = 3,
        [Description("Code 39")]
        Code39 = 4,
        [Description("Code 25 Standard")]
        Code25Standard = 5,
        [Description("Code 25 Interleaved")]
        Code25Interleaved = 6,
        [Description("Code 93 Standard")]
        Code93Standard = 8,
        [Description("Code 93 Extended")]
        Code93Extended = 9,
        [Description("Code 39 Extended")]
        Code39Extended = 10,
        [Description("Code 128")]
        Code128 = 16,
        [Description("Code 128 A")]
        Code128A = 17,
        [Description("Code 128 B")]
        Code128B = 18,
        [Description("Code 128 C")]
        Code128C = 19,
        [Description("DataMatrix")]
        DataMatrix = 32,
        [Description("GS1-128")]
        GS1128 = 33,
        [Description("EAN 8")]
        EAN8 = 64,
        [Description("EAN 13")]
        EAN13 = 128,
        [Description("PDF417")]
        PDF417 = 1024,
        [Description("QR Code")]
        QRCode = 2048,
        [Description("UPC A")]
        UPCA = 16384,
        [Description("UPC E")]
        UPCE = 32768,
        [Description("MSI")]
        CodeMSI = 131072
    }

    public enum CardRegistrationStatus
    {
        CheckIn = 1,
        CheckOut = 2,
        // The names the search result's card functions use
        Checkin = CheckIn,
        Checkout = CheckOut
    }

    public enum DatabaseType
    {
        MSSQL = 1,
        MySQL = 2,
        Oracle = 3
    }

    public enum DeleteEntityType
    {
        AbsenceNotes = 1,
        StudentDocuments = 2
    }

    public enum ExchangeServerRoleType
    {
        Mailbox = 2,
        CAS = 4,
        UM = 16,
        HUB = 32,
        Edge = 64
    }

    public enum ExchangeSetting
    {
        None = -1,
        Exchange_2010 = 1,
        Exchange_2010_External_Mail = 2,
        Exchange_2010_Private_Mail = 3,
        Exchange_2010_Remote_Mailbox = 4,
        Exchange_2013 = 5,
        Exchange_2013_External_Mail = 6,
        Exchange_2013_Private_Mail = 7,
        Exchange_2013_Remote_Mailbox = 8,
        Office_365 = 10,
        Exchange_2016 = 11,
        Exchange_2016_External_Mail = 12,
        Exchange_2016_Private_Mail = 13,
        Exchange_2016_Remote_Mailbox = 14,
        Exchange_2019 = 15,
        Exchange_2019_External_Mail = 16,
        Exchange_2019_Private_Mail = 17,
        Exchange_2019_Remote_Mailbox = 18
    }

    public enum ExternalPrograms
    {
        Excel = 0,
        iMacros = 1,
        Exchange = 2,
        Office365 = 3,
        MSOffice365 = Office365,
        GoogleApps = 4,
        Fronter = 5,
        Lectio = 6,
        itsLearning = 7,
        Studily = 8
    }

    public enum GroupTypes
    {
        GlobalGroup = 0,
        PersonalGroup = 1
    }

    public enum ItslearningRegions
    {
        [Description("Production USIT")]
        ProductionUSIT = 0,
        [Description("Production Amazon US1")]
        ProductionAmazonUS1 = 1,
        [Description("Production Amazon EU1")]
        ProductionAmazonEU1 = 2
    }

    public enum LanguageCodes
    {
        [Description("English")]
        en = 9,
        [Description("English (United States)")]
        en_US = 1033,
        [Description("Danish")]
        da = 6,
        [Description("Danish (Denmark)")]
        da_DK = 1030,
        [Description("Norwegian")]
        no = 20,
        [Description("Norwegian, Bokmål (Norway)")]
        nb_NO = 1044,
        [Description("Faroese")]
        fo = 56,
        [Description("Faroese (Faroe Islands)")]
        fo_FO = 1080,
        [Description("Greenlandic (Greenland)")]
        kl_GL = 1135,
        [Description("English (Australia)")]
        en_AU = 3081,
        [Description("German")]
        de = 7,
        [Description("German (Germany)")]
        de_DE = 1031,
        // The names the web site's pages use for the cultures of its languages
        Danish = da_DK,
        English = en,
        English_UK = 2057,
        Faroese = fo_FO,
        German = de_DE,
        Norwegian = nb_NO,
        NorwegianNy = 2068,
        // The names the study pictures page uses
        Danish_Denmark_1030 = da_DK,
        German_Germany_1031 = de_DE,
        Norwegian_20 = no,
        NorwegianBokmål_Norway_1044 = nb_NO,
        Faroese_FaroeIslands_1080 = fo_FO,
        // The names the exam overview uses
        Norwegian_Bokmal = nb_NO,
        Norwegian_Nynorsk = NorwegianNy,
        // The names the absence e-mail report editor uses
        Danish_Denmark = da_DK,
        Norwegian_NorwegianBokmal = no,
        Faroes_FaroeseIslands = fo_FO,
        German_Germany = de_DE,
        // The name the merge-letter page uses
        Norwegian_Bokmål = nb_NO,
        // The name the SMS alert page uses
        Feroese = fo_FO,
        // The user's language setting (LanguageTypes) as the absence app hosts compare it
        UMS_DANISH = 0,
        UMS_NORWEGIAN = 2,
        UMS_FORESE = 3,
        UMS_GERMAN = 5,
        // The names the my-info page uses
        Norwegian_Norway = no,
        Norwegian_Bokmål_Norway = nb_NO,
        Faroese_FaroeIslands = fo_FO
    }

    public enum LanguageTypes
    {
        [Description("Danish")]
        da_DK = 0,
        [Description("English")]
        en = 1,
        [Description("Norsk")]
        no = 2,
        [Description("faroe islands")]
        fo_FO = 3,
        [Description("Greenland")]
        kl_GL = 4,
        [Description("German")]
        de_DE = 5,
        [Description("Australia")]
        en_AU = 3081,
        [Description("None")]
        None = 1000000,
        [Description("English (United Kingdom)")]
        UK_English = 2057,
        // The names the web site's pages use for the same languages
        Danish = da_DK,
        DK = da_DK,
        English = en,
        Norwegian = no,
        Faroese = fo_FO,
        Greenlandic = kl_GL,
        German = de_DE,
        Germany = de_DE,
        British = UK_English,
        EnglishAustralia = en_AU,
        English_US = 1033,
        BritishCaribbean = 9225,
        Swedish = 1053,
        Finnish = 1035,
        en_GB = UK_English,
        en_US = en,
        International_English = en,
        // the welcome portal's name of the English of the first versions (its own case beside English)
        OldEnglish = 6,
        // The names the timetable pages use
        Dansk = da_DK,
        Deutsch = de_DE,
        NorskBokmål = no,
        // The names the student's absence app host uses
        DANISH = da_DK,
        NORWEGIAN = no,
        FAROESE = fo_FO,
        // The names the absence administration's texts use
        fi_FI = Finnish,
        no_NO = no,
        // The name the my-info page uses
        English_United_States = English_US
    }

    public enum LenderType
    {
        Teacher = 0,
        Student = 1,
        External = 2
    }

    public enum LendingType
    {
        ELDANOR = 0,
        BOSS = 1
    }

    public enum LoginType
    {
        AD = 0,
        AzureAD = 1,
        Scrive = 2,
        // the names the app's log-in reads them under: a password checked by the directory, an Azure AD (OAuth) token
        Password = AD,
        OAuth = AzureAD,
        // the app's log-in through the site's own single sign-on (SAML): its token carries the log-in name
        Internal = 3
    }

    public enum MailProvider
    {
        [Description("Other")]
        Other = 0,
        [Description("Office 365")]
        Office365 = 1
    }

    public enum MessageNotificationType
    {
        Message = 0,
        Popup = 1,
        PasswordExpiration = 2
    }

    public enum NotificationType
    {
        Unknown = 0,
        News = 1,
        Timetable = 2,
        TimetableChanged = 3,
        Grades = 4,
        Alert = 5,
        RSSFeed = 6,
        Message = 7
    }

    public enum ObjectTypes
    {
        Employee = 0,
        Student = 1,
        MultipleUser = 2,
        GuestUser = 3,
        Teacher = 4,
        Room = 5,
        Activity = 6,
        Group = 7,
        User = 8,
        Course = 9,
        Parent = 10,
        // The names the search result uses
        Elev = Student,
        Laerer = Teacher,
        Aktivitet = Activity,
        Administrator = 11,
        Leader = 12,
        // The timetable's search kinds: a student's own lessons and a team element
        StudentGroup = 13,
        Holdelement = 14,
        // The names the timetable print uses
        Students = Student,
        Teachers = Teacher,
        Rooms = Room,
        Activities = Activity
    }

    public enum ParkZone_ErrorCodes
    {
        None = 0,
        Invalid_PermissionGroup = 20,
        Invalid_EndDate = 50,
        UserIDExecedLength = 60,
        Allready_Exists = 70,
        NotFound = 80,
        Internal_Error = 1000,
        OK = None,
        USERID_already_exists = Allready_Exists,
        Invalid_UserID = 40
    }

    public enum Parking
    {
        [Description("City Parkering")]
        [ELDANOR.EnumAttributes.AllowedLicenseType(new ELDANOR.Licenses.LicenseTypes[] { ELDANOR.Licenses.LicenseTypes.CityParking })]
        CityParking = 0,
        [Description("ParkZone Parkering")]
        [ELDANOR.EnumAttributes.AllowedLicenseType(new ELDANOR.Licenses.LicenseTypes[] { ELDANOR.Licenses.LicenseTypes.ParkZone })]
        ParkZone = 1,
        [Description("MIRETIA Parkering")]
        [ELDANOR.EnumAttributes.AllowedLicenseType(new ELDANOR.Licenses.LicenseTypes[] { ELDANOR.Licenses.LicenseTypes.MIRETIA })]
        Miretia = 2,
        [Description("Q-Park")]
        [ELDANOR.EnumAttributes.AllowedLicenseType(new ELDANOR.Licenses.LicenseTypes[] { ELDANOR.Licenses.LicenseTypes.QPark })]
        QPark = 3,
        None = -1
    }

    public enum PasswordSystemsName
    {
        [Description("")]
        None = 0,
        [Description("Active Directory")]
        ActiveDirectory = 1,
        [Description("Office 365")]
        LiveAtEdu = 3,
        [Description("Lectio")]
        Lectio = 5,
        [Description("Google Apps")]
        GoogleApps = 6,
        [Description("ELDANOR Server")]
        ELDANORServers = 7,
        [Description("Office 365")]
        Office365 = 8
    }

    public enum PhoneTypeClass
    {
        Unspecified = 0,
        Iphone = 1,
        Android = 2,
        WindowsPhone = 3
    }

    public enum PicturePrivacySettings
    {
        AllowAll = 0,
        AllowInternally = 1,
        DenyAll = 2,
        Deny = DenyAll,
        Hide = DenyAll,
        // The names the image web service tester shows
        none = AllowAll,
        view_only = AllowInternally,
        // The picture handler's name: the picture is shown inside the user's own school only
        OnlyYourOwnSchool = AllowInternally
    }

    public enum PictureSize
    {
        Original = 0,
        Small = 64,
        Medium = 128,
        Large = 256,
        large = Large,
        // The sizes the picture pop-up offers
        Size_64 = Small,
        Size_90 = 90,
        Size_128 = Medium,
        Size_256 = Large,
        // The size the picture handler serves when none is asked for
        Default = Original
    }

    public enum PictureTypes
    {
        WebProfilePicture = 0,
        Original = 1,
        OriginalRejected = 2,
        OriginalPending = 3,
        NoPicture = 4,
        // The picture of a student, of any user: the user's picture the picture handler serves
        Student = Thumbnail,
        User = Thumbnail,
        // The name the consent module's student list uses
        UserPicture = User,
        // The name the absence statistics' student card uses
        Portrait = Student,
        // The name the absence web service uses for the user's own picture in its full size
        Large = Original,
        // The pictures the picture handler (GetImage.ashx) serves: the user's picture (thumbnail), the app selfies approved,
        // waiting for approval or rejected, and the default picture
        Thumbnail = 7,
        Image = Thumbnail,
        Approved = Original,
        Pending = OriginalPending,
        Rejected = OriginalRejected,
        Default = NoPicture,
        // The welcome portal: the user's own new photo (a selfie), the picture shown when his photo is not found
        Selfie = OriginalPending,
        FileNotFound = NoPicture,
        // The my-info page's names: the user's picture, his uploaded one waiting for approval
        PersonPicture = User,
        UserTempPersonPicture = OriginalPending
    }

    public enum Product
    {
        ELDANOR = 0,
        ELDANORCloud = 1
    }

    public enum SQLExceptionNumbers
    {
        InvalidColumnName = 207,
        InvalidObjectName = 208,
        DuplicateKey = 2601,
        DuplicateKeyConstraint = 2627,
        SpecifiedMoreThanOnce = 264,
        ColumnIsNotUnique = 2705,
        IndexExists = 1913,
        AllreadyHasDefault = 1781,
        ForeignKeyConstraintExists = 2714,
        ForeignKeyConstraintViolation = 547
    }

    public enum SQLGroupType
    {
        Site_Settings = 1,
        Template_Settings = 2
    }

    public enum SortOrder
    {
        Fullname = 1,
        SurName = 2,
        UserName = 3,
        // the IT rules' letter: by the user's student id (his user name)
        StudentIDAsc = UserName,
        // a guest user's letter: the plain order (by full name)
        Ascending = Fullname,
        IdFromAdminSystem = 4,
        // The names the merge-letter page sorts by
        UMSNumber = Fullname,
        StudieNr = SurName,
        Username = UserName,
        AdminSystemID = IdFromAdminSystem,
        // The exam service's rules letter is sorted by activity
        Activity = 5,
        // the welcome portal's letters: by department, title, primary office and name
        DepartmentTitlePrimaryofficeName = 6
    }

    public enum ELDANORPrograms
    {
        GetTimeTable = 0,
        GetStudents = 1,
        GetGrades = 2,
        GetExams = 3,
        Fronter = 4,
        Moodle = 5,
        Absence_WritebackCheck = 6,
        LectioUpload = 7,
        PasswordSync = 8,
        ExportUserInfoToAdminSystemsLectio = 9,
        ExportUserInfoToAdminSystems = 10,
        Canvas = 11,
        GoogleAppsDrives = 12,
        GoogleAppsSites = 13,
        ElearningForce = 14,
        GetTimeTable_Attendance = 15,
        Office365 = 16,
        Office365SharePoint = 17,
        GoogleAppsClassrooms = 18,
        Office365OneNoteClassNotebook = 19,
        App = 20,
        Web = 21,
        BackEnd = 22,
        Pro = 23,
        Guardian = 24,
        Miretia = 25,
        Parkzone = 26,
        Axpoint = 27,
        MoodleCohorts = 28,
        SLI = 29,
        UNISync = 30,
        itslearning = 31,
        Office365Teams = 32,
        [Description("City Parkering")]
        CityParking = 33,
        [Description("DocuNote")]
        DocuNote = 34,
        [Description("edCom")]
        edCom = 35,
        [Description("Skype")]
        Skype = 36,
        [Description("Links")]
        Links = 37,
        [Description("Bibliomatik")]
        Bibliomatik = 38,
        [Description("TimeEdit")]
        TimeEdit = 39,
        [Description("Boss")]
        Boss = 40,
        [Description("Absence")]
        Absence = 41,
        [Description("Safeticket")]
        Safeticket = 42,
        [Description("StudyQuiz")]
        StudyQuiz = 43,
        [Description("ReIndex")]
        ReIndex = 44,
        [Description("Web TimeTable")]
        WebTimeTable = 45,
        [Description("Export Pictures To AdminSystems")]
        ExportPicturesToAdminSystems = 46,
        [Description("Export to esas")]
        esas = 47,
        [Description("Active Directory")]
        ActiveDirectory = 48,
        [Description("MitID Erhverv")]
        MitIDErhverv = 49,
        [Description("Q-Park")]
        QPark = 50,
        Udeni = 51,
        API_ParkingController = 52,
        SelfService = 53,
        // the academic web site (the app's password change logs the user in from it)
        ELDANORAcademic = 54,
        // what a MitID log-in through the Scrive eID hub was begun from: the log-in page or the mobile app
        Login = 55,
        MobileAppAPI = 56
    }

    public enum UserTypes
    {
        Employee = 0,
        Student = 1,
        MultipleUser = 2,
        GuestUser = 3,
        Observer = 4,
        Parent = 5,
        Teacher = 6,
        Guest = GuestUser,
        // The Danish names the scheduler timetable uses
        Studerende = Student,
        Ansat = Employee,
        // The plural names the integration web services use
        Students = Student,
        Employees = Employee,
        // The name the picture handler gives the staff (administration) whose pictures it guards
        Antagelses_administration = Employee,
        // The names the my-info page hands the user info writer
        student = Student,
        employee = Employee
    }
}
