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

        [Description("Scrive eID hub")]
        Scrive
    }
}
