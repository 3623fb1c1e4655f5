namespace Dallefen.ConsentGenerator
{
    /// <summary>
    /// The user's access level in the consent module; the first (the default) is the administrator's,
    /// which the controller asks for where only administrators may act.
    /// </summary>
    public enum AccessLevel
    {
        Admin,
        Teacher,
        ViewAll,
        Student
    }
}
