namespace ELDANOR.Common.SSO
{
    /// <summary>Where a web site checks its users' log-ins (WebSettings.UseLoginFrom) and where a log-in came from.</summary>
    public enum LoginFrom
    {
        Login,
        Database,
        InternalAD,
        ExternalAD,
        AzureAd,
        Scrive,
        ExternalLoginProvider,
        // The names the web site's pages use for the same log-in sources
        ActiveDirectory = InternalAD,
        Office365 = AzureAd,
        AzureAD = AzureAd,
        // the names the app's password change reads them under: the directory of the user's domain, Microsoft 365
        DomainFile = InternalAD,
        Azure365 = AzureAd
    }
}
