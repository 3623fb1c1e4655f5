/*
 * Data holders for student details and single absence records. Student adds a rounded text form of
 * its absence percentage, and AbsenceData carries one registration with its reason, notes, minutes
 * and colour.
 */
using System;
using System.Linq;
using System.Web;
using ELDANOR.Data.Models.Absence;

namespace GuardianMVC.Models
{
    public class Student
    {
        /* Properties to load from the database */
        public string STUDIENR { get; set; }

        public string FullName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Adresse { get; set; }

        public string City { get; set; }

        public string PostNummer { get; set; }

        public int SLI_ID { get; set; }

        public bool FoundChange { get; set; }

        public float AbsencePercent { get; set; }

        /// <summary>
        /// Widens the float to double, rounds to two decimals with round-half-to-even, and formats
        /// with the current culture. For example, 12.3456 gives 12.35, or 12,35 in a culture that
        /// uses a decimal comma.
        /// </summary>
        public string AbsencePercentAsString
        {
            get
            {
                return Math.Round(AbsencePercent, 2).ToString();
            }
        }

        public string IDFromAdminSystem { get; set; }

        public string CPR { get; set; }

        public string BirthDay { get; set; }

        public string CategoryCode { get; set; }

        public string PhoneNumber { get; set; }

        public string MobilePhone { get; set; }

        public bool IsActive { get; set; }

        public string AutomaticLastUpdated { get; set; }
    }

    public class AbsenceData
    {
        /// <summary>
        /// The date, time, lesson number and Skemabegivenhed_id are kept as text, while
        /// Skemabrikkeradminservers_id is an int.
        /// </summary>
        public string Dato { get; set; }
        public string Time { get; set; }
        public string LektionsNr { get; set; }
        public string Skemabegivenhed_id { get; set; }
        public int Skemabrikkeradminservers_id { get; set; }
        public int Status { get; set; }
        public string Owner { get; set; }
        public string ActivityDescription { get; set; }
        public string ActivityDisplayName { get; set; }
        public string ReasonText { get; set; }
        public bool ReasonActive { get; set; }
        public string ReasonIconTooltip { get; set; }
        public DateTime? ReasonMaxreceivetimestamp { get; set; }
        public string Note { get; set; }
        public string AdminNote { get; set; }
        public int AbsenceInMinutes { get; set; }
        public string AbsenceColor { get; set; }
    }
}
