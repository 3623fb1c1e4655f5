/*
 * Holds student data read from the database for display, with an absence percentage and, for
 * language-centre sites, course dates and the history of connections to guardian users.
 */
using System;
using System.Collections.Generic;

namespace GuardianWebCore.Models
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
        /// Rounds to two decimals and formats with the current culture, so 12.3456 shows as 12.35,
        /// or 12,35 where a comma is the decimal separator.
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

        // Language centre
        public string DURetEndDate { get; set; }

        public string DURetStartDate { get; set; }

        public string CurrentModule { get; set; }

        public List<HistoryConnection> HistoryConnection { get; set; }
    }

    /// <summary>
    /// One period of a student's connection to a guardian user, with its category code and grouping
    /// codes; EndDate is nullable.
    /// </summary>
    public class HistoryConnection
    {
        public int SLI_ID { get; set; }

        public int Pap_Users_ID { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string FullName { get; set; }

        public string CategoryCode { get; set; }

        public List<GroupingCode> GroupingCodes { get; set; }
    }
}
