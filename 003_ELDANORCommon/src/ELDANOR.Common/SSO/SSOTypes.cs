namespace ELDANOR.Common.SSO
{
    /// <summary>The kinds of SAML single sign-on partners a web site can be set up with.</summary>
    public enum SSOTypes
    {
        SAML2,
        ADFS,
        UniLogin,
        WAYF,
        AzureAd,
        SURFConext
    }
}
