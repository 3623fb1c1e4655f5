using System;

namespace ELDANOR.Data.Models
{
    /// <summary>A user template (ConfigurationTable row) a guest or multiple user is created from.</summary>
    [Serializable]
    public class Template
    {
        public int Number { get; set; }
        public string Name { get; set; }
    }
}
