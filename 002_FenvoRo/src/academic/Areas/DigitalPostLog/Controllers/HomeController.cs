/*
 * Serves the digital post log page, its grid data and the HTML body of single messages. Each
 * action first checks DigitalPostAllowed on the session's UserVariables and redirects to the site
 * root when it is false. The two data actions pass GetScopedSliId's value through to
 * DigitalPostLogProvider.
 */
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using System.Net;
using System.Web.Mvc;
using FenvoRo.Areas.DigitalPostLog.Providers;
using FenvoRo.Models;

namespace FenvoRo.Areas.DigitalPostLog.Controllers;

public class HomeController : Controller
{
    [Authorize]
    public ActionResult Index()
    {
        var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)HttpContext.Session["UserVariables"];

        if (!UserVariablesObject.DigitalPostAllowed)
            return Redirect("/");

        return View();
    }

    [Authorize]
    public async Task<ActionResult> Grid_Read([DataSourceRequest] DataSourceRequest request, string searchString)
    {
        var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)HttpContext.Session["UserVariables"];

        // A user who is not allowed gets a redirect here instead of JSON, the same as the page
        // itself.
        if (!UserVariablesObject.DigitalPostAllowed)
            return Redirect("/");

        var entries = await DigitalPostLogProvider.GetLog(searchString, this.GetScopedSliId());

        // AllowGet is not passed, so this JSON result is served for POST requests only.
        return Json(entries.ToDataSourceResult(request));
    }

    [Authorize]
    public async Task<ActionResult> GetMessage(int id)
    {
        var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)HttpContext.Session["UserVariables"];

        if (!UserVariablesObject.DigitalPostAllowed)
            return Redirect("/");

        var message = await DigitalPostLogProvider.GetMessage(id, this.GetScopedSliId());

        // A null result covers both a missing ID and a message outside the user's scope, and both
        // return 404.
        if (message == null)
            return new HttpStatusCodeResult(HttpStatusCode.NotFound);

        // The stored message is returned as HTML as it is.
        return Content(message, "text/html");
    }
}
