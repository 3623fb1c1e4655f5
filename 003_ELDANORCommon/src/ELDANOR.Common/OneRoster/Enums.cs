/*
 * Declares OneRoster enums whose member names are lowercase or camelCase words, so ToString yields
 * those exact tokens. Only CodeMinor carries Description attributes.
 */
using System.ComponentModel;

namespace ELDANOR.Common.OneRoster
{
    public enum CodeMajor
    {
        success = 0,
        failure = 1
    }

    /// <summary>
    /// The descriptions replace underscores with spaces for full_success, unknown_object and
    /// invalid_data, but keep them for the four invalid_*_field codes.
    /// </summary>
    public enum CodeMinor
    {
        [Description("full success")]
        full_success = 0,
        [Description("unknown object")]
        unknown_object = 1,
        [Description("invalid data")]
        invalid_data = 2,
        [Description("unauthorized")]
        unauthorized = 3,
        [Description("invalid_sort_field")]
        invalid_sort_field = 4,
        [Description("invalid_filter_field")]
        invalid_filter_field = 5,
        [Description("invalid_selection_field")]
        invalid_selection_field = 6,
        [Description("invalid_blank_selection_field")]
        invalid_blank_selection_field = 7
    }

    /// <summary>
    /// Members are numbered in alphabetical order of their names, as in RoleType and ScoreStatus.
    /// </summary>
    public enum GUIDRefType
    {
        academicSession = 0,
        category = 1,
        /// <summary>
        /// The @ prefix lets the keyword class serve as a member name, and ToString returns
        /// 'class'.
        /// </summary>
        @class = 2,
        course = 3,
        demographics = 4,
        enrollment = 5,
        gradingPeriod = 6,
        lineItem = 7,
        org = 8,
        resource = 9,
        result = 10,
        student = 11,
        teacher = 12,
        term = 13,
        user = 14
    }

    public enum Gender
    {
        male = 0,
        female = 1
    }

    public enum IMSClassType
    {
        homeroom = 0,
        scheduled = 1
    }

    public enum Importance
    {
        primary = 0,
        secondary = 1
    }

    /// <summary>
    /// Has the same names and values as Organizations in the IMS namespace, from department = 0 to
    /// national = 5.
    /// </summary>
    public enum OrgType
    {
        department = 0,
        school = 1,
        district = 2,
        local = 3,
        state = 4,
        national = 5
    }

    public enum RoleType
    {
        administrator = 0,
        aide = 1,
        guardian = 2,
        parent = 3,
        proctor = 4,
        relative = 5,
        student = 6,
        teacher = 7
    }

    public enum ScoreStatus
    {
        exempt = 0,
        fully_graded = 1,
        not_submitted = 2,
        partially_graded = 3,
        submitted = 4
    }

    public enum SessionType
    {
        gradingPeriod = 0,
        semester = 1,
        schoolYear = 2,
        term = 3
    }

    public enum Severity
    {
        status = 0,
        error = 1,
        warning = 2
    }

    /// <summary>
    /// active is 0 and so is the default. tobedeleted = 1 lies between active and inactive.
    /// </summary>
    public enum StatusType
    {
        active = 0,
        tobedeleted = 1,
        inactive = 2
    }
}
