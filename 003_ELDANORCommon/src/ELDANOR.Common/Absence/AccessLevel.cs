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
        Student,

        /// <summary>
        /// The school's administration (the statistics of the whole school): the headmaster's access.
        /// </summary>
        SchoolAdministration = Headmaster,

        /// <summary>
        /// The absence statistics' teacher group: the teacher's access.
        /// </summary>
        TeacherGroup = Teacher,

        /// <summary>
        /// The counselors: the counselor's access.
        /// </summary>
        Counselor = Counsoler,

        /// <summary>
        /// The school's staff with access to the statistics: the teacher's access.
        /// </summary>
        Staff = Teacher,

        /// <summary>
        /// A teacher of the published absence web app: the teacher's access.
        /// </summary>
        TeacherPublished = Teacher
    }
}
