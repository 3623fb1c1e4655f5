/*
 * Declares Office 365 option enums. Each starts at zero, so an unset value equals its first
 * member, and only TeamTypes carries Description display text.
 */
using System.ComponentModel;

namespace ELDANOR.Common.Office_365
{
    public enum Office365GroupTypes
    {
        Security = 0,
        Unified = 1,
        DynamicMembership = 2
    }

    public enum OnenoteSetting
    {
        Sections = 0,
        UseNameInsteadOfTitle = 1
    }

    /// <summary>
    /// success is 0, so an unset SDSProfileStatus reads as success rather than as an error.
    /// </summary>
    public enum SDSProfileStatus
    {
        success = 0,
        inProgress = 1,
        paused = 2,
        error = 3,
        quarantined = 4,
        validationError = 5
    }

    public enum SiteTypes
    {
        DefaultSite = 0,
        Skolebordet = 1,
        ELDANOR = 2,
        Wizdom = 3
    }

    /// <summary>
    /// The descriptions give display names with spaces and dashes, which member names can't hold.
    /// </summary>
    public enum TeamTypes
    {
        [Description("Education - Class Team")]
        Education_Class_Team = 0,
        [Description("Standard")]
        Standard = 1,
        [Description("Education - Staff Team")]
        Education_Staff_Team = 2,
        [Description("Education - PLC team")]
        Education_PLC_team = 3,
        [Description("Custom Team template")]
        Custom_Team_template = 4
    }
}
