/*
 * Serves activity/course chart data. Callers below student access get 401. The activity permission
 * check is then awaited, and the filter values pass unchanged to the chart generator, whose result
 * is returned.
 */
using System;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Models.Absence;
using System.Web.Http;
using System.Threading.Tasks;
using FenvoRo.Dallefen.Graphs.ActivityCourse;

namespace FenvoRo.Controllers.Absence
{
    public class ActivityCourseController : ApiController
    {
        /// <summary>
        /// Gets a chart showing info for activity/course.
        /// </summary>
        public async Task<IHttpActionResult> GetActivityCourse(string Activity, string Course, DateTime startDate, DateTime endDate, bool activeOnly)
        {
            if (!this.EnsureAccess(AccessLevel.Student))
                return Unauthorized();
            // The check's return value is ignored, so any refusal has to surface from the call
            // itself.
            await this.CheckIfAllowed(Activity, CheckStudent: false, CheckActivity: true);
            var result = ActivityCourseGenerator.GenerateActivityCourse(Activity, Course, startDate, endDate, activeOnly);
            return Ok(result);
        }
    }
}
