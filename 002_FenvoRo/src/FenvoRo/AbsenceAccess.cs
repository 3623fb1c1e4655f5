using ELDANOR.Common.Absence;

namespace FenvoRo
{
    /// <summary>
    /// The absence apps' access levels: which levels a user's level covers.
    /// </summary>
    public static partial class AbsenceAccess
    {
        public static bool HasAccess(AccessLevel requiredAccessLevel, AccessLevel userAccessLevel)
        {
            switch (requiredAccessLevel)
            {
                case AccessLevel.Headmaster:
                    return userAccessLevel == AccessLevel.Headmaster;
                case AccessLevel.Counsoler:
                    return userAccessLevel == AccessLevel.Headmaster || userAccessLevel == AccessLevel.Counsoler;
                case AccessLevel.Teacher:
                    return userAccessLevel == AccessLevel.Headmaster || userAccessLevel == AccessLevel.Counsoler || userAccessLevel == AccessLevel.Teacher;
                case AccessLevel.Student:
                    // a student's own absence: the lowest level, which every level covers
                    return userAccessLevel == AccessLevel.Headmaster || userAccessLevel == AccessLevel.Counsoler || userAccessLevel == AccessLevel.Teacher || userAccessLevel == AccessLevel.Student;
                default:
                    return false;
            }
        }
    }
}
