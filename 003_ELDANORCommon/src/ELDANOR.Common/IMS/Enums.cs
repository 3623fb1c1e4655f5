/*
 * Declares organization-level choices whose Description attributes give display text.
 * DepartmentTypes and Organizations use the same values 0 to 4 with matching text, so casting the
 * number converts one to the other.
 */
using System.ComponentModel;

namespace ELDANOR.Common.IMS
{
    public enum DepartmentTypes
    {
        [Description("Department")]
        department = 0,
        [Description("School")]
        school = 1,
        [Description("District")]
        district = 2,
        [Description("Local")]
        local = 3,
        [Description("State")]
        state = 4
    }

    public enum MetadataTypes
    {
        [Description("Office 365")]
        Office365 = 0
    }

    /// <summary>
    /// Adds national = 5, which has no DepartmentTypes member.
    /// </summary>
    public enum Organizations
    {
        [Description("Department")]
        department = 0,
        [Description("School")]
        school = 1,
        [Description("District")]
        district = 2,
        [Description("Local")]
        local = 3,
        [Description("State")]
        state = 4,
        [Description("National")]
        national = 5
    }
}
