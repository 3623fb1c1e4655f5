/*
 * Serves the start page of the STILRoles area by rendering its default Index view, with no model,
 * session or TempData used.
 */
using System;
using System.Security.Cryptography;
using FenvoRo.Areas.STILRoles.Providers;
using System.Web.Mvc;
using ELDANOR.Common;
using ELDANOR.Data.Models.AccountModels;
using FenvoRo.Areas.STILRoles.Models;
using ELDANOR.Data.Models;

namespace FenvoRo.Areas.STILRoles.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
