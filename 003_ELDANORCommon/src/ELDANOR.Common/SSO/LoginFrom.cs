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
        ActiveDirectory,
        AzureAD = AzureAd
    }
}
