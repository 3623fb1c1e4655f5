/*
 * Serves a page listing the accounts fetched for one settings id, and passes on any error or
 * success message that an earlier request left in TempData.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Threading.Tasks;
using FenvoRo.Models.STIL;
using FenvoRo.Models.AdmissionFilter;
using FenvoRo.Areas.STILRoles.Providers;
using FenvoRo.Areas.STILRoles.Models.UNIC;
using FenvoRo.Areas.AbsenceAdmin.Providers;

namespace FenvoRo.Areas.STILRoles.Controllers
{
    public class OverviewController : Controller
    {
        public async Task<ActionResult> Index(int id)
        {
            // Reading TempData marks these messages as used, so they appear on this render only.
            CheckForErrors();
            List<STILAccount> acctList = await AccountProvider.GetAllAccounts(id);
            // The view gets the id through ViewBag because the model carries only the account
            // list.
            ViewBag.UNICAccountSettings_ID = id;
            return View(acctList);
        }

        private void CheckForErrors()
        {
            object error = TempData["Error"];
            object success = TempData["Success"];
            if (error != null)
                ViewBag.ErrorMessage = error;
            if (success != null)
                ViewBag.SuccessMessage = success;
        }
    }
}
