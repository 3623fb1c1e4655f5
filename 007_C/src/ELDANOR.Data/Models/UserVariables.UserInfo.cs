namespace ELDANOR.Data.Models
{
    public partial class UserVariables
    {
        /// <summary>The template's mail forwarding to the private mail: -1 none, 0 always on, 1 the user chooses.</summary>
        public int UserinfoMailSetting { get; set; } = -1;
        /// <summary>Whether the user's mail is forwarded to his private mail.</summary>
        public bool UserinfoMailContactExists { get; set; }
        /// <summary>Whether the user may upload or take his own picture on the my-info page.</summary>
        public bool UserInfoSelfieEnabled { get; set; }
        /// <summary>The number of license plates the user has registered for parking.</summary>
        public int NumberOfParkingLicenses { get; set; }
    }
}
