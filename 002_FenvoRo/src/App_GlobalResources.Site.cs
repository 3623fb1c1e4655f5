using System.Globalization;
using System.Resources;

namespace FenvoRo.App_GlobalResources
{
    /// <summary>The site's global resource strings (App_GlobalResources/Site.resx, compiled by ASP.NET as Resources.Site).</summary>
    public partial class Site
    {
        private static CultureInfo resourceCulture;

        public static ResourceManager ResourceManager { get; } = new ResourceManager("Resources.Site", typeof(Site).Assembly);

        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
    }
}
