namespace ELDANOR.Data.Models
{
    // Group folders: whether the user may make them, the kind he makes, the directory groups he is a member of.
    public partial class UserVariables
    {
        public bool GroupFolders { get; set; }
        /// <summary>"Temporary" or "Permanent" (a member of the template's permanent group folder group).</summary>
        public string GroupFolderType { get; set; } = "";
        /// <summary>His directory groups, each as its name and its path on two lines (as AD_WEB.GetMemberOfGroups gives them).</summary>
        public string[] GroupFolderMembership { get; set; } = new string[0];
    }
}
