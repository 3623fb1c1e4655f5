namespace ELDANOR.Common.SSO
{
    /// <summary>
    /// The kinds of SAML single sign-on partners a web site can be set up with; the numbers are the ids of the
    /// SSOType table that the SSO set-up page stores with each setting (1 UNI-C, 2 ADFS, 3 UNI-Login, 4 WAYF, 5 Azure AD).
    /// </summary>
    public enum SSOTypes
    {
        SAML2 = 0,
        unic = 1,
        ADFS = 2,
        UniLogin = 3,
        WAYF = 4,
        AzureAd = 5,
        // The names the pages also use for the same kinds: the WAYF partner is configured as SURFConext and
        // logged out of as the external ADFS (SLOServiceWAYF).
        adfs = ADFS,
        unilogin = UniLogin,
        wayf = WAYF,
        SURFConext = WAYF,
        ADFSExternal = WAYF
    }
}
