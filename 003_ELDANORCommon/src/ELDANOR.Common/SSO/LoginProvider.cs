using System.ComponentModel;


namespace ELDANOR.Common.SSO
{
    public enum LoginProvider
    {
        [Description("Active Directory")]
        AD,

        [Description("Azure AD")]
        AzureAD,

        [Description("Google")]
        Google,

        [Description("MitID")]
        MitID,

        [Description("MitID Erhverv")]
        MitIDErhverv,

        Unknown,
        Email,
        SMS,
        SAML,
        // no single sign-on provider (a log-in by password)
        None,

        [Description("Scrive eID hub")]
        Scrive,
        // The welcome portal: a user who logged in through the site's own password reset (no old password to give)
        Self,
        SelfService = Self,
        // the SMS alert API's name of SAML
        Saml = SAML
    }
}
