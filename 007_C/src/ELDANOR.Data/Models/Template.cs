using System;

namespace ELDANOR.Data.Models
{
    /// <summary>A user template (ConfigurationTable row) a guest or multiple user is created from.</summary>
    [Serializable]
    public class Template
    {
        public int Number { get; set; }
        public string Name { get; set; }
        // The number as the permission lists name it, and whether the template is the users' primary one
        public int TemplateNumber { get => Number; set => Number = value; }
        public bool PrimaryTemplate { get; set; }
        /// <summary>The access group (ActivitiesADGroupName) whose members may search the template's users; null for every searcher.</summary>
        public string AccessGroup { get; set; }
    }
}
