/*
 * Data classes of the absence class list. An ActivityGroup holds the StudentElement entries of one
 * activity, and each student holds the UMSAppointment lessons shown for him and the CardRecord
 * check-ins of his card. Every class is marked Serializable, which session state needs when it
 * stores objects out of process. Apart from list properties that start empty, the classes hold
 * plain properties with no logic.
 */
using System;
using System.Collections.Generic;
using ELDANOR.Common.Absence;

namespace FenvoRo
{
    /// <summary>One lesson (timetable block) of a student or teacher in the absence registration, kept in Session["SelectedAppointmentsNew"].</summary>
    [Serializable]
    public class UMSAppointment
    {
        public string Id { get; set; }
        public int Adminserver { get; set; }
        public int SLI_ID { get; set; }
        public string Username { get; set; }
        public string Activity { get; set; }
        public string DisplayText { get; set; }
        public string Teachers { get; set; }
        public string LessonNumber { get; set; }
        public string TimeText { get; set; }
        /// <summary>
        /// The start and end times are DateTime values, while RealStartDateTimeForJava is a
        /// separate string that nothing in the class derives from them, so whoever builds an
        /// appointment has to set it as well.
        /// </summary>
        public DateTime RealStartDateTime { get; set; }
        public DateTime RealEndDateTime { get; set; }
        public string RealStartDateTimeForJava { get; set; }
        public AbsenceCodes Status { get; set; }
        public int TooLate { get; set; }
        public bool Verified { get; set; }
        public bool autoregister { get; set; }
        public bool UseCard { get; set; }
        public bool AllowChange { get; set; }
        public bool AppendTeacherNoteToStudentReason { get; set; }
        public bool IsSelected { get; set; }
        public bool DummyBlock { get; set; }
        public string CssClassMultiDiv { get; set; }
        /// <summary>
        /// Both lists start empty, so a newly built appointment can be looped over or added to
        /// without a null check, unless a caller assigns null.
        /// </summary>
        public List<FenvoRo.Services.StudentPause> Pauses { get; set; } = new List<FenvoRo.Services.StudentPause>();
        public List<ELDANOR.Data.Models.Absence.FutureStudentReason> FutureStudentReason { get; set; } = new List<ELDANOR.Data.Models.Absence.FutureStudentReason>();
    }

    /// <summary>A card (check-in/check-out) registration of a student.</summary>
    [Serializable]
    public class CardRecord
    {
        /// <summary>
        /// ID and Absence_CardServersSettings_ID are plain integers here, and the class does not
        /// check them against any table.
        /// </summary>
        public int ID { get; set; }
        public int Absence_CardServersSettings_ID { get; set; }
        public int SLI_ID { get; set; }
        public string terminal_id { get; set; }
        public DateTime timestamp { get; set; }
        public DateTime create_timestamp { get; set; }
        public string action { get; set; }
        public bool isCalculated { get; set; }
    }

    /// <summary>A student of the absence class list with the lessons shown for him and the hover texts of his card.</summary>
    [Serializable]
    public class StudentElement
    {
        public string Studienr { get; set; }
        public string Fornavne { get; set; }
        public string Efternavn { get; set; }
        public int SliID { get; set; }
        public string Picture { get; set; }
        public bool ShowPictures { get; set; }
        public string NoteHoverText { get; set; }
        public string StudentReason { get; set; }
        public string SmsHoverText { get; set; }
        public string AdminAbsentNotices { get; set; }
        public string CardHoverText { get; set; }
        public string CssClassPerson { get; set; }
        public string CssClassPersonNoPicture { get; set; }
        /// <summary>
        /// CardRows and Appointments start as empty lists, so a student with no card records or
        /// lessons has an empty list rather than null.
        /// </summary>
        public List<CardRecord> CardRows { get; set; } = new List<CardRecord>();
        public List<UMSAppointment> Appointments { get; set; } = new List<UMSAppointment>();
    }

    /// <summary>The students of the class list that have lessons in one activity.</summary>
    [Serializable]
    public class ActivityGroup
    {
        public string ActivityId { get; set; }
        public int AdminServer { get; set; }
        public string DisplayText { get; set; }
        public DateTime RealStartDateTime { get; set; }
        public DateTime RealEndDateTime { get; set; }
        /// <summary>
        /// Students starts empty, so an activity with no matching students still gives an empty
        /// list.
        /// </summary>
        public List<StudentElement> Students { get; set; } = new List<StudentElement>();
    }
}
