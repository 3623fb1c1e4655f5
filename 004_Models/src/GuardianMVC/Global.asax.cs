/*
 * Starts the guardian MVC application by registering global filters and routes, then loading the
 * website settings into Settings. A failed load does not stop the start: it leaves WebSettings
 * null and keeps the base exception's message in LoadError, so a later read of
 * Settings.WebSettings throws with that reason.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using GuardianMVC.Filters;
using GuardianMVC.Models.Settings;
using GuardianMVC.Utils;

namespace GuardianMVC
{
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
            LoadSettings();
        }

        /// <summary>Loads the sites' settings and checks the licence; without a valid licence the pages that read the settings tell why.</summary>
        public static void LoadSettings()
        {
            try
            {
                // Result blocks until the load finishes and wraps a thrown error in an
                // AggregateException, which is why the handler reports GetBaseException.
                Settings.WebSettings = Task.Run(() => WebsiteSettings.LoadWebsiteSettings()).Result;
                Settings.LoadError = null;
            }
            catch (Exception ex)
            {
                Settings.WebSettings = null;
                Settings.LoadError = ex.GetBaseException().Message;
                LogUtil.Write2Log(string.Join(",", ex), EventLogEntryType.Error);
            }
        }
    }
}
