/*
 * Serves the absence warning log page and the JSON data behind its grid and filter lists. Index
 * reads the session's UserVariables and shows the view only when the site holds an absence licence
 * and the user is in the absence admin group; otherwise it redirects to the error page. Grid_Read
 * and the two lookup actions pass their arguments to AbsenceWarningLogProvider and return its
 * lists as JSON, with GET allowed.
 */
using System.Text;
using System.Web.Mvc;
using Kendo.Mvc.Extensions;
using Kendo.Mvc.UI;
using FenvoRo.Areas.AbsenceWarningLog.Providers;
using FenvoRo.Models;

namespace FenvoRo.Areas.AbsenceWarningLog.Controllers;

public class HomeController : Controller
{
    [Authorize]
    public ActionResult Index()
    {
        var UserVariablesObject = (ELDANOR.Data.Models.UserVariables)Session["UserVariables"];

        // The licence check runs before the group check, so a user who fails both sees message 6,
        // not 23.
        if (!Global_asax.WebSiteSettings[UserVariablesObject.WebSiteID].AbsenceLicense)
        {
            Session["ErrorMessage"] = Global_asax.SetErrorMessage(6);
            return Redirect("/ErrorMessage.aspx");
        }

        if (!UserVariablesObject.AbsenceAdminGroup)
        {
            Session["ErrorMessage"] = Global_asax.SetErrorMessage(23);
            return Redirect("/ErrorMessage.aspx");
        }

        return View();
    }

    [Authorize]
    public async Task<ActionResult> Grid_Read([DataSourceRequest] DataSourceRequest request, DateTime? startDate = null, DateTime? endDate = null, string departmentCode = "", string referralCategoryCode = "")
    {
        Response.ContentEncoding = Encoding.UTF8;

        // The default start of 30 days back applies only when both bounds are missing. If only
        // endDate is given, no lower bound is set and every entry up to that date is returned.
        if (!startDate.HasValue && !endDate.HasValue)
            startDate = DateTime.Today.AddDays(-30);
        
        var entries = await AbsenceWarningLogProvider.GetAll(startDate, endDate, departmentCode, referralCategoryCode);
        // The provider returns the whole filtered list; ToDataSourceResult then pages, sorts and
        // filters it in memory against the grid's request.
        return Json(entries.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
    }

    [Authorize]
    public async Task<ActionResult> GetDepartmentCodes()
    {
        var data = await AbsenceWarningLogProvider.GetDepartments();
        return Json(data, JsonRequestBehavior.AllowGet);
    }

    [Authorize]
    public async Task<ActionResult> GetReferringCategories()
    {
        var data = await AbsenceWarningLogProvider.GetReferringCategories();
        return Json(data, JsonRequestBehavior.AllowGet);
    }
}
