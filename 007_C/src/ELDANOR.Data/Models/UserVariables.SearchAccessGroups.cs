using System.Collections.Generic;

namespace ELDANOR.Data.Models
{
    // What the user's search may find (FenvoRo.Services.SearchAccessGroupsService): the templates of his access groups, of the
    // guest and multiple users he administers, and the access groups (ConfigurationTable.ActivitiesADGroupName) he is a member of.
    public partial class UserVariables
    {
        public List<Template> SearchAccessGroupsSQLList { get; set; } = new List<Template>();
        public List<Template> SearchAccessGroupsGUSQLList { get; set; } = new List<Template>();
        public List<Template> SearchAccessGroupsMUSQLList { get; set; } = new List<Template>();
        public string SearchAccessGroupsSQLActivities { get; set; } = "";
        public List<string> SearchAccessGroupsSQLActivitiesList { get; set; } = new List<string>();
    }
}
