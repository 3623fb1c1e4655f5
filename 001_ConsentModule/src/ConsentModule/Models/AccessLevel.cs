namespace ConsentModule.Models
{
    /// <summary>
    /// The user's access level in the consent module, as the server's api/GetUserInfo answers it.
    /// </summary>
    public enum AccessLevel
    {
        Admin,
        Teacher,
        ViewAll,
        Student
    }
}
