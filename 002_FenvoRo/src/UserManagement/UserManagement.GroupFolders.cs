using System.DirectoryServices;

namespace UserManagement
{
    public partial class UserManagement
    {
        /// <summary>The root of a domain's directory, bound with the site's own identity (as Global_asax.Connect2Domain binds it).</summary>
        public DirectoryEntry Connect2Domain(string domainName) => FenvoRo.Global_asax.Connect2Domain(domainName);
    }
}
