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
        // a single sign-on through an identity provider (SAML, Scrive eID hub)
        WebSSO,
        ExternalLoginProvider,
        // The names the web site's pages use for the same log-in sources
        ActiveDirectory = InternalAD,
        Office365 = AzureAd,
        AzureAD = AzureAd,
        Saml = WebSSO,
        UnilogIn = WebSSO,
        // The names the merge-letter page uses
        AD = InternalAD,
        // the password reset of other users: the site's own (local) directory, as against Microsoft 365
        Local = InternalAD,
        Microsoft = AzureAd,
        // A log-in through an external identity provider (SAML single sign-on), with the user's external login id;
        // the absence app hosts name it SSO, SFTP and DIRECTORY
        SSO = WebSSO,
        SFTP = SSO,
        DIRECTORY = SSO,
        // the names the app's password change reads them under: the directory of the user's domain, Microsoft 365
        DomainFile = InternalAD,
        Azure365 = AzureAd,
        // the welcome portal's name of the site's own directory
        LocalAD = InternalAD
    }
}
