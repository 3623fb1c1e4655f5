/*
 * Web API actions return a teacher's missing registrations, tendency data and student absence for
 * a date range. Each action first requires teacher-level access and returns Unauthorized if that
 * check fails. Most actions then check the requested username before passing the parameters to a
 * static generator, whose result is wrapped in Ok. The actions are declared async, but only those
 * that call CheckIfAllowed await anything.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using Microsoft.Extensions.Caching.Memory;
using ELDANOR;
using ELDANOR.Common.Absence;
using ELDANOR.Data.Models.Absence.StudentAbsenceIndex;
using ELDANOR.Data.Models.Absence;
using ELDANOR.Data.Models.Absence.Tendency;
using FenvoRo.Data.Dallefen.Services;
using FenvoRo.Dallefen.Graphs.MissingRegistrations;
using FenvoRo.Dallefen.Graphs.StudentAbsence;
using FenvoRo.Dallefen.Graphs.Tendency;
using ELDANOR.Data.Models;
using ELDANOR.Common.UmsConstants;

namespace FenvoRo.Controllers.Absence;

/// <summary>
/// Http-controller for handling teacher-related rendering of absence  related data
/// 
/// Should not contain any methods that does not return either a IHttpActionResult
/// or a task of IhttpActionResult
/// 
/// </summary>
public class TeacherController : ApiController
{
    [Obsolete("Must be deleted when old react is gone")]
    public async Task<IHttpActionResult> GetTeacherMissingRegistrations(string searchObject, DateTime startDate,
        DateTime endDate)
    {
        if (!this.EnsureAccess(AccessLevel.Teacher))
            return Unauthorized();
        // Here a mismatch between the login name and searchObject throws UMSException with
        // AccessDenied instead of calling CheckIfAllowed. The comparison ignores case, so "Abc"
        // matches "abc".
        if (!this.GetLoginVariables().Item1.UserName.Equals(searchObject, StringComparison.OrdinalIgnoreCase))
            throw new UMSException(UMSExceptionCode.AccessDenied);

        var regs = MissingRegistrationsGenerator.GenerateTeacherMissingRegistrations(
            searchObject, startDate, endDate);

        return Ok(regs);
    }

    public async Task<IHttpActionResult> GetTeacherMissingRegistrations(
        DateTime startDate,
        DateTime endDate)
    {
        if (!this.EnsureAccess(AccessLevel.Teacher))
            return Unauthorized();

        // The username comes from the login, so this overload can only return the caller's own
        // registrations.
        var variables = this.GetLoginVariables().Item1;
        var regs = MissingRegistrationsGenerator.GenerateTeacherMissingRegistrations(
            variables.UserName, startDate, endDate);

        return Ok(regs);
    }

    public async Task<IHttpActionResult> GetTeacherTendency(string searchObject, DateTime startDate, DateTime endDate,
        bool activeOnly)
    {
        if (!this.EnsureAccess(AccessLevel.Teacher))
            return Unauthorized();
        // CheckIfAllowed is awaited before the generator runs, and its return value is not used
        // here.
        await this.CheckIfAllowed(searchObject, true, false);
        var data = TendencyGenerator.GenerateTeacherTendency(searchObject, startDate, endDate, activeOnly);

        return Ok(data);
    }

    public async Task<IHttpActionResult> GetTeacherAbsence(string searchObject, DateTime startDate, DateTime endDate,
        bool activeOnly, bool CheckAllowed)
    {
        if (!this.EnsureAccess(AccessLevel.Teacher))
            return Unauthorized();

        // A null, empty or whitespace searchObject returns an empty list instead of reaching the
        // permission check or the generator.
        if (string.IsNullOrWhiteSpace(searchObject))
            return Ok(new List<FenvoRo.Dallefen.Graphs.StudentAbsence.AbsenceData>());

        // The permission check runs when the caller asks for it or when searchObject differs from
        // the login name. A teacher requesting their own name with CheckAllowed false skips the
        // check.
        if (CheckAllowed || !this.GetLoginVariables().Item1.UserName.Equals(searchObject, StringComparison.OrdinalIgnoreCase))
            await this.CheckIfAllowed(searchObject, true, false);

        var data = StudentAbsenceGenerator.GenerateTeacherStudents(searchObject, startDate, endDate, activeOnly);

        return Ok(data);
    }

    [Obsolete("Must be deleted when old react is gone")]
    public async Task<IHttpActionResult> GetTeacherStudents(string searchObject, DateTime startDate, DateTime endDate,
        bool activeOnly)
    {
        if (!this.EnsureAccess(AccessLevel.Teacher))
            return Unauthorized();

        // Unlike GetTeacherAbsence, this action always runs the permission check, even for the
        // caller's own name.
        await this.CheckIfAllowed(searchObject, true, false);

        var data = StudentAbsenceGenerator.GenerateTeacherStudents(searchObject, startDate, endDate, activeOnly);

        return Ok(data);
    }
}
