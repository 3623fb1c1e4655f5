namespace ELDANOR.Common
{
    /// <summary>
    /// <see cref="BusinessLogic.Entities.MergeLetterEntry"/> specifies which event triggered the <see cref="BusinessLogic.Entities.MergeLetterEntry"/>
    /// </summary>
    public enum MergeLetterEntryType
    {
        /// <summary>
        /// The entry is initiated by a MergeLetter
        /// </summary>
        MergeLetter,

        /// <summary>
        /// The entry is initiated by a ITRule
        /// </summary>
        ITRule,

        /// <summary>
        /// The entry is initiated by a csv start
        /// </summary>
        CSV,

        /// <summary>
        /// The entry is initiated by PasswordExpiration webservice
        /// </summary>
        PasswordExpiration,

        /// <summary>
        /// The entry is initiated by Examinitiated exam
        /// </summary>
        Exam,

        /// <summary>
        /// The entry is initiated by OutOfOffice webservice
        /// </summary>
        OutOfOffice,

        /// <summary>
        /// The entry is initiated by AbsenceWarningReports reports on webservice.
        /// </summary>
        AbsenceWarningReports,

        /// <summary>
        /// The entry is a digital post
        /// </summary>
        DigitalPost
    }
}
