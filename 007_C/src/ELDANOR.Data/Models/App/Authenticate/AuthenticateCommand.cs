using ELDANOR.Common;

namespace ELDANOR.Data.Models.App.Authenticate
{
    /// <summary>A log-in of the app: the device it is made from.</summary>
    public class AuthenticateCommand
    {
        public string DeviceId { get; set; }
        public string DeviceName { get; set; }
        public PhoneTypeClass PhoneType { get; set; }
    }

    /// <summary>A log-in with user name and password (or, for Scrive, the MitID transaction's id as the user name).</summary>
    public class BasicAuthenticateCommand : AuthenticateCommand
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    /// <summary>A log-in with an Azure AD (OAuth) access token.</summary>
    public class TokenAuthenticateCommand : AuthenticateCommand
    {
        public string AuthToken { get; set; }
    }
}
