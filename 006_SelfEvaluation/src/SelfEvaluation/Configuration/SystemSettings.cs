/*
 * Reads the systemSettings section, with each attribute falling back to its declared default when
 * omitted.
 */
using System.Configuration;

namespace SelfEvaluation.Configuration
{
    // <systemSettings responsePageTitle="..." autoSaveInterval="..." logoutPageUrl="..." /> in Web.config
    public class SystemSettings : ConfigurationSection
    {
        public static SystemSettings Current
        {
            // A missing section yields a new instance, so every property returns its default.
            get { return (SystemSettings)ConfigurationManager.GetSection("systemSettings") ?? new SystemSettings(); }
        }

        [ConfigurationProperty("responsePageTitle", DefaultValue = "{academicyear} Self-Evaluation")]
        public string ResponsePageTitle
        {
            get { return (string)this["responsePageTitle"]; }
        }

        // milliseconds between two autosaves of a response being edited
        [ConfigurationProperty("autoSaveInterval", DefaultValue = 300000)]
        public int AutoSaveInterval
        {
            // The default of 300000 ms is five minutes.
            get { return (int)this["autoSaveInterval"]; }
        }

        [ConfigurationProperty("logoutPageUrl", DefaultValue = "~/Login.aspx?logout=true")]
        public string LogoutPageUrl
        {
            get { return (string)this["logoutPageUrl"]; }
        }
    }
}
