/*
 * Serves the absence statistics' SQL texts as static string properties. Each get reads its
 * embedded .sql resource anew through AbsenceSql. AbsenceSql then puts the shared lessons text,
 * read only once into CountedLessons, in place of the {Lessons} line. Apart from that text nothing
 * is kept, so each access reads the resource stream again and returns a new string.
 */
using System.IO;

namespace FenvoRo.My.Resources
{
    // The absence statistics' SQL texts, embedded from My/Resources/Absence/<name>.sql; the line {Lessons} in a text
    // stands for the counted lessons of the students (Absence/Lessons.sql), which most of them read.
    internal partial class Resources
    {
        /// <summary>
        /// Each property passes its own name through nameof, so ActivityCourse reads
        /// FenvoRo.My.Resources.Absence.ActivityCourse.sql, and renaming a property changes the
        /// resource it looks for.
        /// </summary>
        internal static string ActivityCourse => AbsenceSql(nameof(ActivityCourse));
        internal static string StudentDates => AbsenceSql(nameof(StudentDates));
        internal static string ActivityClassStudents => AbsenceSql(nameof(ActivityClassStudents));
        internal static string ActivityProtocol => AbsenceSql(nameof(ActivityProtocol));
        internal static string ActivityStudents => AbsenceSql(nameof(ActivityStudents));
        internal static string ActivityStudentsAll => AbsenceSql(nameof(ActivityStudentsAll));
        internal static string ContactTeacherAbsence => AbsenceSql(nameof(ContactTeacherAbsence));
        internal static string CourseStudents => AbsenceSql(nameof(CourseStudents));
        internal static string MonitoredStudents => AbsenceSql(nameof(MonitoredStudents));
        internal static string StudentCourseFuture => AbsenceSql(nameof(StudentCourseFuture));
        internal static string TeacherStudents => AbsenceSql(nameof(TeacherStudents));
        internal static string CreateMonitored => AbsenceSql(nameof(CreateMonitored));
        internal static string DeleteMonitored => AbsenceSql(nameof(DeleteMonitored));
        internal static string ActivityTendency => AbsenceSql(nameof(ActivityTendency));
        internal static string CourseTendency => AbsenceSql(nameof(CourseTendency));
        internal static string SchoolTendency => AbsenceSql(nameof(SchoolTendency));
        internal static string StudentTendency => AbsenceSql(nameof(StudentTendency));
        internal static string TeacherTendency => AbsenceSql(nameof(TeacherTendency));
        internal static string SchoolTodaysAbsence => AbsenceSql(nameof(SchoolTodaysAbsence));
        internal static string CourseActivities => AbsenceSql(nameof(CourseActivities));
        internal static string MyActivities => AbsenceSql(nameof(MyActivities));
        internal static string CourseActivitiesAbsence => AbsenceSql(nameof(CourseActivitiesAbsence));
        internal static string ActivityCourses => AbsenceSql(nameof(ActivityCourses));
        internal static string AllCources => AbsenceSql(nameof(AllCources));
        internal static string MyCources => AbsenceSql(nameof(MyCources));
        internal static string SchoolGeoMap => AbsenceSql(nameof(SchoolGeoMap));
        internal static string StudentSameRegisteredAbsence => AbsenceSql(nameof(StudentSameRegisteredAbsence));
        internal static string GetAllActivitiesAndActivityTypes => AbsenceSql(nameof(GetAllActivitiesAndActivityTypes));
        internal static string StudentNotes => AbsenceSql(nameof(StudentNotes));
        internal static string StudentNotesForStudent => AbsenceSql(nameof(StudentNotesForStudent));
        internal static string ActivityHeatmap => AbsenceSql(nameof(ActivityHeatmap));
        internal static string StudentHeatMap => AbsenceSql(nameof(StudentHeatMap));
        internal static string ReportCourseDetails => AbsenceSql(nameof(ReportCourseDetails));
        internal static string StudentSms => AbsenceSql(nameof(StudentSms));
        internal static string SchoolTodaysSick => AbsenceSql(nameof(SchoolTodaysSick));

        /// <summary>
        /// Read once, when the class's static fields are initialized, and if this resource is
        /// missing that initialization throws. Lessons.sql itself goes through no replacement, so a
        /// {Lessons} line inside it stays as written.
        /// </summary>
        private static readonly string CountedLessons = EmbeddedAbsenceSql("Lessons");

        /// <summary>
        /// The match is exact: four spaces, {Lessons} and a line feed. The line feed is removed
        /// with it, so the lessons text supplies its own line end. A placeholder indented
        /// otherwise, ended by a carriage return and line feed, or last in the file without a
        /// newline stays in the SQL unchanged.
        /// </summary>
        private static string AbsenceSql(string name) => EmbeddedAbsenceSql(name).Replace("    {Lessons}\n", CountedLessons);

        private static string EmbeddedAbsenceSql(string name)
        {
            // GetManifestResourceStream returns null for a name that is not embedded, and the
            // StreamReader constructor then throws ArgumentNullException, so a wrong name fails on
            // access instead of giving empty SQL.
            using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("FenvoRo.My.Resources.Absence." + name + ".sql"))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
