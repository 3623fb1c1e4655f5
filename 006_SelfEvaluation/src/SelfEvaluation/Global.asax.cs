/*
 * Sets up the application and gives every request its own NHibernate session: BeginRequest opens
 * one and stores it in HttpContext.Items under SESSION_KEY, and EndRequest closes, disposes and
 * removes it. Unhandled errors are saved as an "Error" audit entry with the posted form values and
 * the innermost exception, and outside Development the user is then sent to the error page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using NHibernate;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;
using SelfEvaluation.Domain;

namespace SelfEvaluation
{
    public class Global : System.Web.HttpApplication
    {
        private static readonly string SESSION_KEY = "NHibernateSession";

        protected void Application_Start(object sender, EventArgs e)
        {
           AutoMapperConfiguration.Configure();
           // Throws at startup if any AutoMapper map leaves destination members unmapped, so bad
           // maps fail before the first request.
           AutoMapper.Mapper.AssertConfigurationIsValid();
        }

        protected void Session_Start(object sender, EventArgs e)
        {

        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;
            ISession session = SessionFactory.Instance.OpenSession();
            context.Items[SESSION_KEY] = session;
        }
        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {
            
        }

        protected void Application_Error(object sender, EventArgs e)
        {
            Dictionary<string, object> configuration = new Dictionary<string, object>();

            Dictionary<string, string> formValues = new Dictionary<string, string>();

            foreach (string k in Request.Form.AllKeys)
            {
                // View state, event validation and any field whose name contains "password" in any
                // case are left out of the logged values; a null key passes this test.
                if (k != "__VIEWSTATE" &&
                    k != "__EVENTVALIDATION" &&
                    (k == null || k.IndexOf("password", StringComparison.OrdinalIgnoreCase) < 0))
                {
                    formValues.Add(k, Request.Form[k]);
                }
            }

            configuration.Add("FormValues", formValues);

            Dictionary<string, string> exceptionInfo = new Dictionary<string,string>();

            // GetBaseException gives the innermost exception, so a wrapped page error is logged by
            // its underlying cause.
            Exception ex = Server.GetLastError().GetBaseException();

            exceptionInfo.Add("Message", ex.Message);
            exceptionInfo.Add("StackTrace", ex.StackTrace);

            configuration.Add("ExceptionData", exceptionInfo);

            AuditEntry entry = new AuditEntry();

            entry.User = UserSession.Current.LoginUser;
            entry.Action = "Error";
            entry.Timestamp = DateTime.Now;
            entry.Data = configuration;

            EntityRepository<AuditEntry> rep = new EntityRepository<AuditEntry>();

            rep.Save(entry);
            
            if (EnvironmentHelper.CurrentRuntimeEnvironment() != RuntimeEnvironment.Development)
            {
                // Clearing the error stops the default error page, and Error.aspx gets no
                // errorKey, so it shows its general panel; in Development the error stays set and
                // the default error page is shown.
                Server.ClearError();
                Response.Redirect("~/Error.aspx");
            }
        }

        protected void Session_End(object sender, EventArgs e)
        {

        }

        protected void Application_EndRequest(object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;
            ISession session = context.Items[SESSION_KEY] as ISession;
            if (session != null)
            {
                // Failures while closing are swallowed so cleanup cannot break the end of a
                // request.
                try
                {
                    if (session.IsOpen) session.Close();
                    session.Dispose();
                }
                catch { }

            }
            context.Items[SESSION_KEY] = null;
        }

        protected void Application_End(object sender, EventArgs e)
        {

        }
    }
}
