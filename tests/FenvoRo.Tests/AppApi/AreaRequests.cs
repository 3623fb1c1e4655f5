using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.SessionState;
using ELDANOR.Data.Models;

namespace FenvoRo.Tests.AppApi
{
    /// <summary>
    /// The state of a licensed site for driving the MVC areas' controllers in process: a database made from the schemas and a
    /// request with a session holding the logged-in user, as the area's route hands it to the controller.
    /// </summary>
    public sealed class AreaRequests : IDisposable
    {
        public TestDatabase Db { get; } = new TestDatabase();

        public AreaRequests(WebSettings site = null)
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            Global_asax.userManagement = new UserManagement.UserManagement { StudentsServer = Db.File };
            Global_asax.WebSiteSettings = new List<WebSettings> { site ?? new WebSettings { HostHeaderName = "ums.school.test" } };
        }

        /// <summary>Gives the controller a request of the path by the user (with the user in the session) and returns it.</summary>
        public T Controller<T>(T controller, string path, UserVariables user) where T : Controller
        {
            var context = new HttpContext(new HttpRequest("", "http://ums.school.test" + path, ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            Global_asax.KeepLoggedInUser(context.Session, user);
            HttpContext.Current = context;
            var wrapper = new HttpContextWrapper(context);
            controller.ControllerContext = new ControllerContext(new RequestContext(wrapper, new RouteData()), controller);
            controller.Url = new UrlHelper(controller.ControllerContext.RequestContext);
            return controller;
        }

        public static UserVariables User(string userName, int sliId) =>
            new UserVariables { UserName = userName, Domain = "SCHOOL", SLI_ID = sliId, UserType = "employee", WebSiteID = 0 };

        public void Dispose()
        {
            HttpContext.Current = null;
            Db.Dispose();
        }
    }
}
