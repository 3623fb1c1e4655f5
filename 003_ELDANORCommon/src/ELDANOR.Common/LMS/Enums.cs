/*
 * Declares LMS option and operation enums. Most carry Description attributes whose text is shown
 * in place of the member name, while SiteFunctions and UserFunctions carry none and use explicit
 * numbers with gaps. Every member has a fixed number, so reordering members changes nothing, but
 * renumbering one changes what each existing integer value means. New members therefore need
 * unused numbers. SiteFunctions and UserFunctions share three members with equal names and values.
 */
using System.ComponentModel;

namespace ELDANOR.Common.LMS
{
    /// <summary>
    /// Ways to build display text from an activity's id, display name, description and short
    /// description. In the description text 'Activity' stands for the display name, as DisplayName
    /// shows, and a part in parentheses follows the main text; for example, Description_DisplayName
    /// reads 'Description (Activity)'.
    /// </summary>
    public enum ActivityCombinations
    {
        [Description("Activity id")]
        ActivityID = 0,
        [Description("Short description")]
        ShortDescription = 1,
        [Description("Description")]
        Description = 2,
        [Description("Description (Activity)")]
        Description_DisplayName = 3,
        [Description("Activity Activity description (Short description)")]
        DisplayName_Description_ShortDescription = 4,
        [Description("Activity description (Short description)")]
        Description_ShortDescription = 5,
        [Description("Activity")]
        DisplayName = 6,
        [Description("Activity id Activity description (Short description)")]
        ActivityID_Description_ShortDescription = 7,
        [Description("Activity id Short description (Activity)")]
        ActivityID_ShortDescription_DisplayName = 8,
        [Description("Activity id Activity description")]
        ActivityID_Description = 9,
        [Description("Short description (Activity)")]
        ShortDescription_Displayname = 10
    }

    /// <summary>
    /// AutoDelete is 0, so an unset value of this type means automatic deletion.
    /// </summary>
    public enum AutoDeleteSites
    {
        [Description("Auto delete when there are no more learners")]
        AutoDelete = 0,
        [Description("Manual delete sites")]
        ManualDelete = 1
    }

    /// <summary>
    /// Full is 0 and is therefore the default value.
    /// </summary>
    public enum AutomationType
    {
        [Description("Full")]
        Full = 0,
        [Description("Semi")]
        Semi = 1
    }

    /// <summary>
    /// Mixes course fields with activity fields. The order of parts in the member name and in the
    /// description can differ: ActivityDisplayName_CourseID = 14 reads 'Course Id Activity'.
    /// </summary>
    public enum CourseCombinations
    {
        [Description("Activity id Course id")]
        ActivityID_CourseID = 0,
        [Description("Course Short description")]
        CourseShortDescription = 1,
        [Description("Course description")]
        CourseDescription = 2,
        [Description("Course description (Activity)")]
        CourseDescription_ActivityDisplayName = 3,
        [Description("Course id Description (Short description)")]
        CourseID_Description_ShortDescription = 4,
        [Description("Course description (Course short description)")]
        CourseDescription_CourseShortDescription = 5,
        [Description("Activity Course description")]
        Activity_CourseDescription = 6,
        [Description("Activity Course short description")]
        Activity_CourseShortDescription = 7,
        [Description("Activity short description Course short description")]
        ActivityShortDescription_CourseShortDescription = 8,
        [Description("Activity description Course short description")]
        ActivityDescription_CourseShortDescription = 9,
        [Description("Course short description (Activity description)")]
        CourseShortDescription_ActivityDescription = 10,
        [Description("Course id Description (Activity)")]
        CourseID_Description_ActivityDisplayName = 11,
        [Description("Activity description Course description")]
        ActivityDescription_CourseDescription = 12,
        [Description("Course short description (Activity)")]
        CourseShortDescription_Activity = 13,
        [Description("Course Id Activity")]
        ActivityDisplayName_CourseID = 14
    }

    /// <summary>
    /// None = 0 is the default. Per its description, LMSHasToBeTrue ties site creation to an LMS
    /// field in the students table.
    /// </summary>
    public enum CreateSitesBasedOn
    {
        [Description("None")]
        None = 0,
        [Description("LMS field has to be true in students table")]
        LMSHasToBeTrue = 1,
        [Description("Based on filter")]
        BasedOnFilter = 2,
        [Description("All")]
        All = 3
    }

    /// <summary>
    /// Stopped is shown as 'Left School', which differs from its member name.
    /// </summary>
    public enum LearnerRemoveMethod
    {
        [Description("Left School")]
        Stopped = 0,
        [Description("Stopped on activity/course")]
        StoppedOnActivityCourse = 1
    }

    /// <summary>
    /// Site operations identified by number. Values run from 0 to 14, then jump to 25 and continue
    /// to 48, so 15 to 24 name no member. Members 30 to 32 match UserFunctions in name and value.
    /// </summary>
    public enum SiteFunctions
    {
        AddLearners = 0,
        Learners_RemoveMembers_Method_1_And_StoppedBeforeTime = 1,
        Learners_RemoveMembers_Method_0 = 2,
        RemoveLearnersFromActiveIfDeletedFromAdminSystem = 3,
        Teachers_RemoveMembers = 4,
        AddTeachers = 5,
        AddTeachers_SQLGroups = 6,
        Create = 7,
        Update = 8,
        Delete = 9,
        UpdateURL = 10,
        UpdateActive = 11,
        ChangeID = 12,
        AddTeacherGroup = 13,
        AddLearnerGroup = 14,
        AddNoteBook = 25,
        AddNoteBookUsers = 26,
        DeleteNoteBook = 27,
        ReAddLearners = 28,
        ReAddTeachers = 29,
        CreateELDANORCourseNode = 30,
        CreateELDANORTemplateGroupNode = 31,
        CreateELDANORGroupNode = 32,
        UpdateOrgExtID = 33,
        UpdateSiteExtID = 34,
        Archive = 35,
        CreateELDANORCourseArchiveNode = 36,
        CreateTeamApp = 37,
        CreateTeamAppTab = 38,
        DeleteTeamApp = 39,
        DeleteTeamAppTab = 40,
        AddTeamToGroup = 41,
        Publish = 42,
        CreateSections = 43,
        ReCreateSections = 44,
        AddGuardians = 45,
        RemoveGuardians = 46,
        CreateLearnerSubFolders = 47,
        UpdateLearnerSubfolderRights = 48
    }

    /// <summary>
    /// User and group operations identified by number. Update, Delete and ChangeID use different
    /// numbers here than in SiteFunctions, so a value only has meaning together with its enum type.
    /// </summary>
    public enum UserFunctions
    {
        PasswordNeverExpires = 0,
        StrongPassword = 1,
        MailboxLanguage = 2,
        MailboxTimeZone = 3,
        CalendarRights = 4,
        SetMailAddress = 5,
        MailForward = 6,
        License = 7,
        CreateGroups = 8,
        GetGroupUPN = 9,
        CleanUpGroups = 10,
        DeleteGroups = 11,
        AddGroupMembers = 12,
        RemoveGroupMembers = 13,
        CreateTemplateGroups = 14,
        GetTemplateGroupUPN = 15,
        DeleteTemplateGroups = 16,
        AddTemplateGroupMembers = 17,
        RemoveTemplateGroupMembers = 18,
        ReplyToAll = 19,
        PrivateMailForward = 20,
        Enable = 21,
        Disable = 22,
        Update = 23,
        Delete = 24,
        ChangeID = 25,
        UploadPicture = 26,
        CreateUserDrive = 27,
        AddressBookPolicy = 28,
        Add = 29,
        /// <summary>
        /// These three share names and values 30 to 32 with SiteFunctions, so a cast between the
        /// two enums keeps them.
        /// </summary>
        CreateELDANORCourseNode = 30,
        CreateELDANORTemplateGroupNode = 31,
        CreateELDANORGroupNode = 32,
        UpdateGroup = 33,
        UpdateTemplateGroup = 34,
        UpdateLearnerExtID = 35,
        UpdateTeacherExtID = 36,
        CreateTemplateExtraGroups = 37,
        DeleteTemplateExtraGroups = 38,
        AddTemplateExtraGroupMembers = 39,
        RemoveTemplateExtraGroupMembers = 40,
        GetGroupID = 41,
        GetTemplateGroupID = 42,
        GetExtraGroupID = 43,
        /// <summary>
        /// The keep-alive and disabled group blocks skip 45 and 50, so those numbers name no
        /// member.
        /// </summary>
        CreateKeepAliveGroups = 44,
        DeleteKeepAliveGroups = 46,
        AddKeepAliveGroupMembers = 47,
        RemoveKeepAliveGroupMembers = 48,
        CreateDisabledGroups = 49,
        DeleteDisabledGroups = 51,
        AddDisabledGroupMembers = 52,
        RemoveDisabledGroupMembers = 53
    }
}
