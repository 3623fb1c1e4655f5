namespace FenvoRo
{
    /// <summary>The numbers of the error messages (table ErrorMessages) the pages show on the error page.</summary>
    public static class wErrorMessages
    {
        public const int UnlicensedSMSModule = 6;
        public const int NotAccessRight = 23;
    }
}
