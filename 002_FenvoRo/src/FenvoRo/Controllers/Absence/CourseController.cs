using System;
using System.Web.Http;
using System.Threading.Tasks;
using ELDANOR.Common.Absence;
using FenvoRo.Dallefen.Graphs.Activites;
using FenvoRo.Dallefen.Graphs.Courses;
using FenvoRo.Dallefen.Graphs.StudentAbsence;
using FenvoRo.Dallefen.Graphs.Tendency;

namespace FenvoRo.Controllers.Absence
{
    public class CourseController : ApiController
    {
        /// <summary>
        /// Gets a list of courses and the number of days affected and the total amount of absence for all courses in the school.
        /// </summary>
        [Obsolete("Is not used")]
        public async Task<IHttpActionResult> GetAllCourses(DateTime startDate, DateTime endDate, bool activeOnly)
        {
            if (!this.EnsureAccess(AccessLevel.SchoolAdministration))
                return Unauthorized();
            var result = CoursesGenerator.GenerateAllCourses(startDate, endDate, activeOnly);
            return Ok(result);
        }

        /// <summary>
        /// Gets a list of days and the amount of absence registered in a selected course.
        /// </summary>
        public async Task<IHttpActionResult> GetCourseActivites(string searchObject, DateTime startDate, DateTime endDate, bool activeOnly)
        {
            if (!this.EnsureAccess(AccessLevel.Student))
                return Unauthorized();
            var result = ActivitesGenerator.GenerateCourseActivities(searchObject, startDate, endDate, activeOnly);
            return Ok(result);
        }

        /// <summary>
        /// Gets the number of student per absence type in a course
        /// </summary>
        public async Task<IHttpActionResult> GetCourseActivitiesReport(string searchObject, DateTime startDate, DateTime endDate, bool activeOnly)
        {
            if (!this.EnsureAccess(AccessLevel.Teacher))
                return Unauthorized();
            var result = ActivitesGenerator.GetCourseActivitiesStudentAbsence(searchObject, startDate, endDate, activeOnly);
            return Ok(result);
        }

        /// <summary>
        /// Gets a list showing how many days of absence in each course for each student.
        /// </summary>
        public async Task<IHttpActionResult> GetCourseStudents(string searchObject, DateTime startDate, DateTime endDate, bool activeOnly)
        {
            if (!this.EnsureAccess(AccessLevel.Teacher))
                return Unauthorized();
            var result = StudentAbsenceGenerator.GenerateCourseStudents(searchObject, startDate, endDate, activeOnly);
            return Ok(result);
        }

        /// <summary>
        /// Gets a chart showing the tendency of absence in a course.
        /// </summary>
        public async Task<IHttpActionResult> GetCourseTendency(string searchObject, DateTime startDate, DateTime endDate, bool activeOnly)
        {
            if (!this.EnsureAccess(AccessLevel.Student))
                return Unauthorized();
            var result = TendencyGenerator.GenerateCourseTendency(searchObject, startDate, endDate, activeOnly);
            return Ok(result);
        }

        /// <summary>
        /// Gets a list showing the courses of the logged in user.
        /// </summary>
        public async Task<IHttpActionResult> GetMyCourses(DateTime startDate, DateTime endDate, bool activeOnly)
        {
            if (!this.EnsureAccess(AccessLevel.Student))
                return Unauthorized();
            var result = CoursesGenerator.GenerateMyCourses(this.GetUsername(), startDate, endDate, activeOnly);
            return Ok(result);
        }
    }
}
