/*
 * School-level absence endpoints. Each action checks the caller's access level, returning 401 when
 * it is too low, then passes the date range and filter flags to a chart or report generator and
 * returns the result. The whole-school tendency, today's absence and both missing-registration
 * lists need SchoolAdministration access. Monitored students, last change and the geo map accept
 * Student level. The two missing-registration calls are awaited and also receive the caller's
 * login variables.
 */
using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Threading.Tasks;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Models.Absence.Tendency;
using FenvoRo.Dallefen.Graphs.GeoMap;
using FenvoRo.Dallefen.Graphs.MissingRegistrations;
using FenvoRo.Dallefen.Graphs.StudentAbsence;
using FenvoRo.Dallefen.Graphs.Tendency;
using static ELDANOR.Data.Models.StaticData;
using FenvoRo.Filters;

namespace FenvoRo.Controllers.Absence
{
    public class SchoolController : ApiController
    {
        /// <summary>
        /// Gets a chart showing Tendency for absence in the school.
        /// </summary>
        public async Task<IHttpActionResult> GetAbsenceDaysSchool(DateTime startDate, DateTime endDate, bool activeOnly)
        {
            if (!this.EnsureAccess(AccessLevel.SchoolAdministration))
                return Unauthorized();
            var result = TendencyGenerator.GenerateSchoolTendency(startDate, endDate, activeOnly);
            return Ok(result);
        }

        public async Task<IHttpActionResult> GetMonitoredStudents(DateTime startDate, DateTime endDate, bool activeOnly)
        {
            if (!this.EnsureAccess(AccessLevel.Student))
                return Unauthorized();
            // Mirrors CommonController.GetMonitoredStudents, but takes the user name from
            // GetUsername rather than from the login variables.
            var result = StudentAbsenceGenerator.GenerateMonitoredStudents(this.GetUsername(), startDate, endDate, activeOnly);

            return Ok(result);
        }

        public async Task<IHttpActionResult> GetSchoolApprovedNoReg(DateTime startDate, DateTime endDate)
        {
            if (!this.EnsureAccess(AccessLevel.SchoolAdministration))
                return Unauthorized();
            // The generator gets the caller's login variables and the date range. The list it
            // returns, empty or not, is sent back as is.
            List<MissingRegistration> missingRegistrations = await MissingRegistrationsGenerator.GetSchoolApprovedNoReg(this.GetLoginVariables().Item1, startDate, endDate);
            return Ok(missingRegistrations);
        }

        /// <summary>
        /// Gets the missing registrations for the school.
        /// </summary>
        public async Task<IHttpActionResult> GetSchoolMissingRegistrations(DateTime startDate, DateTime endDate)
        {
            if (!this.EnsureAccess(AccessLevel.SchoolAdministration))
                return Unauthorized();
            List<MissingRegistration> missingRegistrations = await MissingRegistrationsGenerator.GetSchoolMissingRegistrations(this.GetLoginVariables().Item1, startDate, endDate);
            return Ok(missingRegistrations);
        }

        /// <summary>
        /// Gets a chart showing tendency today for whole school.
        /// </summary>
        public async Task<IHttpActionResult> GetTodaysAbsence(bool activeOnly)
        {
            if (!this.EnsureAccess(AccessLevel.SchoolAdministration))
                return Unauthorized();
            // No date range is passed. Only the activeOnly flag reaches the generator.
            var result = TendencyGenerator.TodaysAbsence(activeOnly);
            return Ok(result);
        }

        /// <summary>
        /// Gets the DateTime for the last changed made to absence.
        /// </summary>
        [HttpGet]
        public async Task<IHttpActionResult> LastAbsenceChange()
        {
            if (!this.EnsureAccess(AccessLevel.Student))
                return Unauthorized();
            // Returns the same timestamp as CommonController.LastAbsenceChange, but this copy
            // accepts Student access instead of Staff.
            return Ok(new WrapPrimitive<DateTime>(Global_asax.LastAbsenceChange));
        }

        /// <summary>
        /// Gets a chart containing info for GeoMap.
        /// </summary>
        public async Task<IHttpActionResult> GetGeoMap(DateTime startDate, DateTime endDate, bool activeOnly)
        {
            if (!this.EnsureAccess(AccessLevel.Student))
                return Unauthorized();
            var result = GeoMapGenerator.Generate(startDate, endDate, activeOnly);
            return Ok(result);
        }
    }
}
