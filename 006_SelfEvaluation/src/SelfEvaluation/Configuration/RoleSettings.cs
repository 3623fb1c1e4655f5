/*
 * Reads the roleSettings section from the application configuration and looks roles up by name.
 */
using System.Configuration;

namespace SelfEvaluation.Configuration
{
    // <roleSettings><roles><role name="Faculty"><workflowRights submitsResponse="true" /></role>...</roles></roleSettings> in Web.config
    public class RoleSettings : ConfigurationSection
    {
        public static RoleSettings Current
        {
            // With no roleSettings section configured a new empty section is returned, so Roles is
            // an empty collection rather than null.
            get { return (RoleSettings)ConfigurationManager.GetSection("roleSettings") ?? new RoleSettings(); }
        }

        public static Role For(string roleName)
        {
            // BaseGet returns null for an unknown name, so an unlisted role yields a new Role with
            // every right at its default of false.
            return Current.Roles[roleName] ?? new Role();
        }

        [ConfigurationProperty("roles")]
        [ConfigurationCollection(typeof(Role), AddItemName = "role")]
        public RoleCollection Roles
        {
            get { return (RoleCollection)this["roles"]; }
        }
    }

    public class RoleCollection : ConfigurationElementCollection
    {
        public new Role this[string name]
        {
            // Hides the base indexer to give typed lookup by the Name key that GetElementKey
            // supplies.
            get { return (Role)BaseGet(name); }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new Role();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((Role)element).Name;
        }
    }
}
