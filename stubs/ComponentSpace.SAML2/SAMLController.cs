// Stands in for ComponentSpace.SAML2 (class SAMLController): the loaded SAML configurations and the
// one in use. ConfigurationID chooses the configuration for the current request.
using System.Linq;
using System.Web;
using ComponentSpace.SAML2.Configuration;

namespace ComponentSpace.SAML2
{
    /// <summary>
    /// Configuration picks the configuration whose ID matches ConfigurationID, else the one
    /// assigned, else the first; ConfigurationID is kept per request in HttpContext.Items,
    /// statically outside one.
    /// </summary>
    public static class SAMLController
    {
        private const string ConfigurationIDKey = "ComponentSpace.SAML2.ConfigurationID";
        private static SAMLConfiguration defaultConfiguration;
        private static string defaultConfigurationID;

        public static SAMLConfigurations Configurations { get; set; } = new SAMLConfigurations();

        public static SAMLConfiguration Configuration
        {
            get
            {
                var id = ConfigurationID;
                return (id == null ? null : Configurations.Configurations.FirstOrDefault(c => c.ID == id))
                    ?? defaultConfiguration ?? Configurations.Configurations.FirstOrDefault();
            }
            set => defaultConfiguration = value;
        }

        public static string ConfigurationID
        {
            get
            {
                var context = HttpContext.Current;
                return context != null && context.Items.Contains(ConfigurationIDKey) ? (string)context.Items[ConfigurationIDKey] : defaultConfigurationID;
            }
            set
            {
                var context = HttpContext.Current;
                if (context != null)
                    context.Items[ConfigurationIDKey] = value;
                else
                    defaultConfigurationID = value;
            }
        }
    }
}
