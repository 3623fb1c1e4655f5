/*
 * Shows the WebRights start page, passing the current number of access groups and custom groups to
 * the view through ViewBag.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using static System.Net.WebRequestMethods;
using FenvoRo.Areas.WebRights.Providers;

namespace FenvoRo.Areas.WebRights.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.AccessGroupsCount = WebRightsAccessGroupsProvider.GetAccessGroupCount();
            ViewBag.CustomGroupsCount = WebRightsCustomGroupsProvider.GetCustomGroupCount();
            return View();
        }
    }
}
