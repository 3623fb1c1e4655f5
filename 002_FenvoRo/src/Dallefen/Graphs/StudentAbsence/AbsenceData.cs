/*
 * Plain data shapes for absence reporting: per-student counts, protocol rows keyed by lesson, week
 * and year, student identity strings, totals per activity and per course, and personal contact
 * details. The types hold no logic and do not reference each other. Only ProtocolRow uses an
 * outside type, the AbsenceCodes enum. Numeric members are ints and default to zero.
 */
using System;
using System.Web;

namespace FenvoRo.Dallefen.Graphs.StudentAbsence
{
    public class AbsenceData
    {
        public bool ActiveOnActivity { get; set; }
        public int Illegal { get; set; }
        public bool IsActive { get; set; }
        public int Late { get; set; }
        public int Legal { get; set; }
        public string login { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Nullable but initialised to false, so it reads false unless a caller sets it to null or
        /// true.
        /// </summary>
        public bool? hasNotes { get; set; } = false;
        public int Present { get; set; }
        public string reason { get; set; }
        public int SLI_ID { get; set; }
        public int TotalMinutes { get; set; }
        public int Trend { get; set; }
    }

    public class ProtocolRow
    {
        public string cpr { get; set; }
        public string id { get; set; }
        public string login { get; set; }
        public int lessonNumber { get; set; }
        public DateTime startDate { get; set; }
        /// <summary>
        /// Fully qualified because this file has no using directive for ELDANOR.Common.Absence.
        /// </summary>
        public ELDANOR.Common.Absence.AbsenceCodes status { get; set; }
        public string studentname { get; set; }
        public int weekNumber { get; set; }
        public int year { get; set; }
    }

    public class Student
    {
        public string LogIn { get; set; }
        /// <summary>
        /// Stored as a string, unlike the int SLI_ID in AbsenceData, so matching the two needs a
        /// conversion.
        /// </summary>
        public string SliId { get; set; }
        public string Ssn { get; set; }
    }

    public class StudentAbsencePrActivity
    {
        public string activity { get; set; }
        public int illegal { get; set; }
        public int late { get; set; }
        public int legal { get; set; }
        public string name { get; set; }
        public int present { get; set; }
        public int total { get; set; }
    }

    public class StudentAbsencePrCourse
    {
        public string course { get; set; }
        public string courseDescription { get; set; }
        public string courseLevel { get; set; }
        public int illegal { get; set; }
        public int late { get; set; }
        public int legal { get; set; }
        public int present { get; set; }
        public int total { get; set; }
    }

    public class StudentInfo
    {
        public string Adresse { get; set; }
        public string BirthDay { get; set; }
        public string GivenName { get; set; }
        public string PhoneNumber { get; set; }
        public string PrivateMail { get; set; }
        public string StudieNr { get; set; }
        public string SurName { get; set; }
    }
}
