namespace ELDANOR.Common
{
    /// <summary>The numbers of the error messages (table ErrorMessages) the web pages show on the error page.</summary>
    public enum ErrorMessageCodes
    {
        ErrWebsiteNoSMSPaymentCreated = 6,
        ErrAccessDenied = 23
    }
}
