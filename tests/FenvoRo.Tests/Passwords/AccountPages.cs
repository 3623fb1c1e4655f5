using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using FenvoRo.Mono;
using Microsoft.Data.SqlClient;

namespace FenvoRo.Tests
{
    /// <summary>
    /// The user-account pages driven in process behind the licence check: a site whose licence flags are set as a
    /// licensed site holds them, a logged-in user in the session, the page's controls as its markup makes them,
    /// and one of the page's own handlers run as on a request.
    /// </summary>
    public sealed class AccountPages : IDisposable
    {
        public readonly TestDatabase Db = new TestDatabase();

        public AccountPages(WebSettings site)
        {
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = Db.File };
            site.HostHeaderName = "ums.school.test";
            site.LanguageID = LanguageTypes.en;
            Global_asax.WebSiteSettings = new List<WebSettings> { site };
            Global_asax.objEventLog = new EventLog("Application", ".", "UMS Web");
        }

        public void Dispose() => Db.Dispose();

        /// <summary>Makes the page with its controls for a logged-in user; the setup fills in what the user typed.</summary>
        public T Open<T>(Func<T> create, UserVariables user, string path, Action<T> setup = null) where T : System.Web.UI.Page
        {
            // A page reads the configuration as it is made: made outside a request, as the site makes it.
            HttpContext.Current = null;
            T page = create();
            // a path may carry its query (page.aspx?action=edit)
            string query = path.Contains("?") ? path.Substring(path.IndexOf('?') + 1) : "";
            path = path.Split('?')[0];
            var context = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("/", Path.GetTempPath(), path, query, new StringWriter())) { ApplicationInstance = new HttpApplication() };
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            Global_asax.KeepLoggedInUser(context.Session, user);
            HttpContext.Current = context;
            typeof(System.Web.UI.Page).GetMethod("SetContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { context });
            for (var type = typeof(T); type != typeof(System.Web.UI.Page); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.FieldType.IsSubclassOf(typeof(System.Web.UI.Control)) && field.FieldType.GetConstructor(Type.EmptyTypes) != null && field.GetValue(page) == null)
                        field.SetValue(page, Activator.CreateInstance(field.FieldType));
                }
            }
            setup?.Invoke(page);
            return page;
        }

        /// <summary>Runs one of the page's handlers as a request does: its awaits come back to this thread and are waited for.</summary>
        public static void Run(System.Web.UI.Page page, string handler)
        {
            var previous = SynchronizationContext.Current;
            var requestContext = new PageSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(requestContext);
            try
            {
                page.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(page, new object[] { page, EventArgs.Empty });
                requestContext.Run();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        public static T Field<T>(object page, string name) =>
            (T)page.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);

        public object Scalar(string sql)
        {
            using (var connection = new SqlConnection("Data Source=" + Db.File))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }
    }
}
