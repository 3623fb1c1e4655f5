namespace ELDANOR.Data
{
    /// <summary>Numbers of the error messages (table ErrorMessages) the pages show.</summary>
    public enum ErrorMessagesNumbersEnum
    {
        ModuleNotLicensed = 6,
        ContactAdmin = 9
    }
}
