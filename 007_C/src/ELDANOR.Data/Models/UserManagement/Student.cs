/*
 * Holds the student card used by the absence statistics. It covers identity and current login,
 * address with coordinates, contact details, two guardians, an internship company, a school
 * community home, job-log and CV dates, and the education and school period with their active
 * flags. Student adds a picture address to StudentBase. Most strings default to empty, so an
 * unfilled field serializes as an empty string rather than null.
 */
using System;

namespace ELDANOR.Data.Models.UserManagement
{
    /// <summary>The student's card of the absence statistics: who he is, where he lives, his guardians, internship and periods.</summary>
    public class StudentBase
    {
        public int CurrentSLI_ID { get; set; }
        public string CurrentStudentLogin { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public string SSN { get; set; } = "";
        /// <summary>
        /// Age and Birthday are separate nullable values, and Age is not derived from Birthday
        /// here.
        /// </summary>
        public int? Age { get; set; }
        public DateTime? Birthday { get; set; }
        public string Address { get; set; } = "";
        public string Place { get; set; } = "";
        public string Zipcode { get; set; } = "";
        public string City { get; set; } = "";
        /// <summary>
        /// These are non-nullable decimals, so an unknown position reads as 0, 0, which is also a
        /// real coordinate.
        /// </summary>
        public decimal GeoLat { get; set; }
        public decimal GeoLng { get; set; }
        public string Mobile { get; set; } = "";
        public string Phone { get; set; } = "";
        public string Email { get; set; } = "";
        public string BeawareNote { get; set; } = "";
        public string Guardian1_DisplayName { get; set; } = "";
        public string Guardian1_Phone { get; set; } = "";
        public string Guardian2_DisplayName { get; set; } = "";
        public string Guardian2_Phone { get; set; } = "";
        /// <summary>
        /// The guardian strings default to empty whatever this flag holds, so an empty name does
        /// not show by itself whether a guardian was found.
        /// </summary>
        public bool GuardianFound { get; set; }
        public string CompanyName { get; set; } = "";
        public string CompanyAddress { get; set; } = "";
        public string CompanyCity { get; set; } = "";
        public string CompanyZip { get; set; } = "";
        public string CompanyContact_Displayname { get; set; } = "";
        public string CompanyMobile { get; set; } = "";
        public string CompanyMail { get; set; } = "";
        public bool CompanyFound { get; set; }
        public string SchoolCommunityHomeRoomNumber { get; set; } = "";
        public string SchoolCommunityHomeDepartment { get; set; } = "";
        /// <summary>
        /// Both dates are nullable, so a home stay can lack either end.
        /// </summary>
        public DateTime? SchoolCommunityHomeStartdate { get; set; }
        public DateTime? SchoolCommunityHomeEnddate { get; set; }
        public bool SchoolCommunityHomeFound { get; set; }
        public string InternshipCategoryCode { get; set; } = "";
        public DateTime? IndependentUseOfJobLog { get; set; }
        public DateTime? SearchableCV { get; set; }
        public string Education { get; set; } = "";
        public bool IsEducationActive { get; set; }
        /// <summary>
        /// Non-nullable, so an unset date reads as DateTime.MinValue. IsEducationActive is stored
        /// apart from these dates and is not computed from them.
        /// </summary>
        public DateTime EducationStartDate { get; set; }
        public DateTime EducationEndDate { get; set; }
        public bool IsSchoolPeriodActive { get; set; }
        /// <summary>
        /// Non-nullable like the education dates, so an unset period reads as DateTime.MinValue.
        /// </summary>
        public DateTime SchoolPeriodStartDate { get; set; }
        public DateTime SchoolPeriodEndDate { get; set; }
    }

    /// <summary>The student's card with his picture.</summary>
    public class Student : StudentBase
    {
        /// <summary>
        /// This has no default, so unlike the inherited strings it is null unless it is set.
        /// </summary>
        public string ImageUrl { get; set; }
    }
}
