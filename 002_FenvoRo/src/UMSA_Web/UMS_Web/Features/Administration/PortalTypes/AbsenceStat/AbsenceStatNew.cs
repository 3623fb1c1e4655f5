/*
 * Data holders for the absence statistics pages, with auto-properties and initializers but no
 * logic, so every value comes from other code. AbsenceStatNew carries access flags, display
 * settings and teacher and headmaster DataSets; AbsenceStatNew_HeadMaster carries school-wide
 * daily figures; AbsenceStatNew_Student adds per-student DataSets on top of the contact, company,
 * guardian, education and housing details in AbsenceStatNew_StudentBase. Strings start empty and
 * DataSets start as empty sets with no tables, so most reference members are non-null from
 * construction. Several counts and levels start at -1 instead of 0.
 */
namespace FenvoRo
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using ELDANOR.Data.Models;

    /// <summary>
    /// One navigation entry as a page name and URL pair; both start as empty strings, not null.
    /// [Serializable] lets runtime serializers accept these types, but serializing an instance also
    /// needs every field's type to be serializable.
    /// </summary>
    [Serializable]
    public class AbsenceStatBreadCrumb
    {
        public string PageName { get; set; } = "";
        public string URL { get; set; } = "";
    }

    [Serializable]
    public class AbsenceStatNew
    {
        public bool ActiveTeacher { get; set; }

        public bool AdminAccess { get; set; }

        public bool CalculateOnly4CurrentEducation { get; set; }

        public bool CalculateOnly4CurrentSemester { get; set; }

        public bool CounselorAccess { get; set; }

        public int Headmaster_MissingRegistration_Count { get; set; }

        public bool HeadMasterAccess { get; set; }

        public bool MonitoredStudents_Show { get; set; }
        public bool ShowActiveAndOldStudents { get; set; }

        public bool ShowAllStudents { get; set; }

        public bool Teacher_Activities_Show { get; set; }
        public bool Teacher_Activities_ShowAll { get; set; }

        public bool Teacher_AttendanceChart_Show { get; set; }

        public bool Teacher_ContactStudents_Show { get; set; }

        public int Teacher_Courses_Count { get; set; }
        public bool Teacher_Courses_Show { get; set; }
        public bool Teacher_Courses_ShowAll { get; set; }
        public bool Teacher_Info_Row_Show { get; set; }

        public int Teacher_MissingRegistration_Count { get; set; }

        public int Teacher_Student_Count { get; set; }
        public bool Teacher_Students_ShowAll { get; set; }

        public bool TeacherAccess { get; set; }

        /// <summary>
        /// Starts as an empty list, so callers can add entries without creating it first.
        /// </summary>
        public List<AbsenceStatBreadCrumb> BreadCrumb { get; set; } = new List<AbsenceStatBreadCrumb>();
        public bool CalculateOnly4SchoolPeriod { get; set; } = true;
        /// <summary>
        /// Convert.ToDateTime parses this text with the current thread culture, so which day and
        /// month result depends on the culture in effect when the object is constructed.
        /// </summary>
        public DateTime d1stAbsenceDate { get; set; } = Convert.ToDateTime("01-07-2013");
        public int DaysBack { get; set; } = 30;
        public string DisplayName4Oldstudents { get; set; } = "Udmeldt";
        /// <summary>
        /// An empty DataSet has zero tables until one is filled, so readers must check Tables.Count
        /// before indexing.
        /// </summary>
        public DataSet Headmaster_Map_Dataset { get; set; } = new DataSet();
        public DataSet Headmaster_MissingRegistration_Dataset { get; set; } = new DataSet();
        /// <summary>
        /// Inline CSS text meant for a style attribute, whereas NoteStyle and the Trend classes are
        /// CSS class lists.
        /// </summary>
        public string InactiveStyle { get; set; } = "color:red;";
        public DataSet MonitoredStudents_Dataset { get; set; } = new DataSet();
        public DataSet MonitoredStudents_FullDataset { get; set; } = new DataSet();
        public string NoteStyle { get; set; } = "fa fa-file-text-o";
        public int PreviousEducationsDayback { get; set; } = 365;

        public DateTime SemesterStart { get; set; } = Convert.ToDateTime("01-01-1900");

        public bool ShowOnlyActiveStudents { get; set; } = true;
        public bool ShowWaterMark { get; set; } = true;

        public DataSet Teacher_Activities_Dataset { get; set; } = new DataSet();
        public DataSet Teacher_ContactStudents_Dataset { get; set; } = new DataSet();
        public DataSet Teacher_Courses_Dataset { get; set; } = new DataSet();
        public DataSet Teacher_MissingRegistration_Dataset { get; set; } = new DataSet();
        public DataSet Teacher_Students_Dataset { get; set; } = new DataSet();

        public DataSet Teacher_Students_Dataset_FullData { get; set; } = new DataSet();
        /// <summary>
        /// The default text equals the name of the CalculateOnly4SchoolPeriod property, which
        /// itself defaults to true.
        /// </summary>
        public string TempCalculatePeriodName { get; set; } = "CalculateOnly4SchoolPeriod";
        /// <summary>
        /// A falling trend gets the success text colour and a rising trend gets the danger colour.
        /// </summary>
        public string TrendDownClass { get; set; } = "fa fa-arrow-down text-success";
        public string TrendUpClass { get; set; } = "fa fa-arrow-up text-danger";

        /// <summary>
        /// Starts at -1, which stays distinguishable from any level of zero or above that is
        /// assigned later.
        /// </summary>
        public decimal WaterMarkLevel { get; set; } = -1;
    }

    /// <summary>
    /// Every member except the DataSet starts at -1, so an assigned zero differs from an untouched
    /// value; DailySickCount and the two averages are decimal while the other counts are int.
    /// </summary>
    [Serializable]
    public class AbsenceStatNew_HeadMaster
    {
        public DataSet HeadMaster_Absence_Dataset { get; set; } = new DataSet();
        public decimal HeadMaster_AvgAbsence { get; set; } = -1;
        public decimal HeadMaster_DailyAbsence { get; set; } = -1;
        public int HeadMaster_DailyActivityCount { get; set; } = -1;
        public int HeadMaster_DailyCourseCount { get; set; } = -1;
        public decimal HeadMaster_DailySickCount { get; set; } = -1;
        public int HeadMaster_DailyStudentCount { get; set; } = -1;
        public int HeadMaster_DailyTeacherCount { get; set; } = -1;
    }

    /// <summary>
    /// Inherits all student detail properties from AbsenceStatNew_StudentBase and adds DataSets
    /// that each start empty.
    /// </summary>
    [Serializable]
    public class AbsenceStatNew_Student : AbsenceStatNew_StudentBase
    {
        public DataSet Student_AbsenceBarChart_Dataset { get; set; } = new DataSet();
        public DataSet Student_AbsenceTrend_Dataset { get; set; } = new DataSet();
        /// <summary>
        /// Starts at -1 like the headmaster figures, unlike the Teacher counts in AbsenceStatNew,
        /// which start at 0.
        /// </summary>
        public int Student_ActiveActivities_Count { get; set; } = -1;
        public DataSet Student_ActiveActivities_Dataset { get; set; } = new DataSet();
        public DataSet Student_CourseActivityAbsence_Dataset { get; set; } = new DataSet();
        public DataSet Student_FutureAbsenceChart_Dataset { get; set; } = new DataSet();
        public DataSet Student_Grade_Dataset { get; set; } = new DataSet();
        public DataSet Student_Notes_Dataset { get; set; } = new DataSet();
        public DataSet Student_Registrations_Dataset { get; set; } = new DataSet();
        public DataSet Student_SMS_Dataset { get; set; } = new DataSet();

        public DataSet StudentHeatmap_Dataset { get; set; } = new DataSet();
    }

    /// <summary>
    /// Nullable dates stay null when no value is assigned, while non-nullable DateTime members
    /// default to DateTime.MinValue.
    /// </summary>
    [Serializable]
    public class AbsenceStatNew_StudentBase
    {
        /// <summary>
        /// Has no initializer, so it is null until assigned, unlike the string and DataSet members.
        /// </summary>
        public TimetableItem[] Student_Protocol_TimeTable { get; set; }

        public int? Age { get; set; }
        public string Address { get; set; } = "";
        /// <summary>
        /// The Found flags default to false, and the related detail strings stay empty until
        /// filled.
        /// </summary>
        public bool CompanyFound { get; set; }
        public DateTime? Birthday { get; set; }
        public bool SchoolCommunityHomeFound { get; set; }
        public string BeawareNote { get; set; } = "";
        public string City { get; set; } = "";

        public int CurrentSLI_ID { get; set; }
        public string CurrentStudentLogin { get; set; } = "";

        public string CompanyAddress { get; set; } = "";
        public string CompanyCity { get; set; } = "";
        public string CompanyContact_Displayname { get; set; } = "";
        public string CompanyMail { get; set; } = "";
        public string CompanyMobile { get; set; } = "";
        public string CompanyName { get; set; } = "";
        public string CompanyZip { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public string Education { get; set; } = "";
        public DateTime EducationEndDate { get; set; }
        public DateTime EducationStartDate { get; set; }
        public string Email { get; set; } = "";
        /// <summary>
        /// Coordinates default to 0 when not assigned.
        /// </summary>
        public decimal GeoLat { get; set; }
        public decimal GeoLng { get; set; }
        public string Guardian1_DisplayName { get; set; } = "";
        public string Guardian1_Phone { get; set; } = "";
        public string Guardian2_DisplayName { get; set; } = "";
        public string Guardian2_Phone { get; set; } = "";
        public bool GuardianFound { get; set; }
        public bool IsEducationActive { get; set; }
        public bool IsSchoolPeriodActive { get; set; }
        public string InternshipCategoryCode { get; set; } = "";
        public string Mobile { get; set; } = "";
        public string Phone { get; set; } = "";
        public string Place { get; set; } = "";

        public DateTime? SchoolCommunityHomeStartdate { get; set; }
        public string SchoolCommunityHomeDepartment { get; set; } = "";
        public DateTime? SchoolCommunityHomeEnddate { get; set; }
        public string SchoolCommunityHomeRoomNumber { get; set; } = "";

        public DateTime SchoolPeriodStartDate { get; set; }
        public DateTime SchoolPeriodEndDate { get; set; }
        public string SSN { get; set; } = "";
        /// <summary>
        /// A double that starts at 3 unless another value is assigned.
        /// </summary>
        public double Student_Protocol_MaxDays { get; set; } = 3;
        
        public string Zipcode { get; set; } = "";
        
        public DateTime? SearchableCV { get; set; }
        
        public DateTime? IndependentUseOfJobLog { get; set; }
    }
}
