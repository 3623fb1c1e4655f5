using System.Web.Services;

namespace FenvoRo
{
    /// <summary>The SMS gateway's callback web service (the gateway API); its methods join with the SMS pages.</summary>
    public class gatewayapiNew : WebService
    {
    }
}
