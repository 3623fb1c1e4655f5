namespace ELDANOR.Common.Absence
{
    /// <summary>
    /// Defines which access level the user has with regards to the Absense Webapplication
    /// </summary>
    public enum AccessLevel
    {
        /// <summary>
        /// Access to changing students absense preferences
        /// </summary>
        Teacher,

        /// <summary>
        /// Access to viewing absence reports on their students
        /// </summary>
        Counsoler,

        /// <summary>
        /// Access to viewing absence reports on all students
        /// </summary>
        Headmaster,

        /// <summary>
        /// Access to the own absense preferences.
        /// </summary>
        Student
    }
}
