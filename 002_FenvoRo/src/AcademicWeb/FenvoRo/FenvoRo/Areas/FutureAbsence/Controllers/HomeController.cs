/*
 * Serves the FutureAbsence area: an Index page plus JSON endpoints for a Kendo grid and its filter
 * lists. Every action requires an authenticated user and hands the data work to
 * FutureAbsenceProvider. Read actions return the provider's results as JSON and allow GET. The
 * three POST actions return {result = true} on success and turn any exception into 403 Forbidden.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using Kendo.Mvc.UI;
using Kendo.Mvc.Extensions;
using Newtonsoft.Json;
using FenvoRo.Areas.FutureAbsence.Providers;

namespace FenvoRo.Areas.FutureAbsence.Controllers
{
    public class HomeController : Controller
    {
        [Authorize]
        public ActionResult Index()
        {
            return View();
        }

        [Authorize]
        public async Task<ActionResult> Grid_Read([DataSourceRequest] DataSourceRequest request, bool showDeleted = false, DateTime? startDate = null, DateTime? endDate = null, string departmentCode = "", string referralCategoryCode = "")
        {
            Response.ContentEncoding = System.Text.Encoding.UTF8;
            // Filter values pass straight to the provider; when the grid sends none, the defaults
            // are empty strings and null dates.
            var vm = await FutureAbsenceProvider.GetAll(showDeleted, startDate, endDate, departmentCode, referralCategoryCode);
            // ToDataSourceResult applies the grid's paging, sorting and filtering from request to
            // the fetched results before they are serialised.
            return Json(vm.ToDataSourceResult(request), JsonRequestBehavior.AllowGet);
        }

        [Authorize]
        public async Task<ActionResult> GetDepartmentCodes()
        {
            var vm = await FutureAbsenceProvider.GetDepartments();
            return Json(vm, JsonRequestBehavior.AllowGet);
        }

        [Authorize]
        public async Task<ActionResult> GetReferringCategories()
        {
            var vm = await FutureAbsenceProvider.GetReferringCategories();
            return Json(vm, JsonRequestBehavior.AllowGet);
        }

        [Authorize]
        [HttpPost]
        public async Task<ActionResult> SoftDelete(int id, int SLI_ID)
        {
            try
            {
                await FutureAbsenceProvider.SoftDelete(id, SLI_ID);
                return Json(new { result = true });
            }
            catch (Exception)
            {
                // Every failure, whatever its cause, comes back as 403, so the client cannot tell
                // a refusal from any other error.
                return new HttpStatusCodeResult(HttpStatusCode.Forbidden);
            }
        }

        [Authorize]
        [HttpPost]
        public async Task<ActionResult> Restore(int id, int SLI_ID)
        {
            try
            {
                await FutureAbsenceProvider.Restore(id, SLI_ID);
                return Json(new { result = true });
            }
            catch (Exception)
            {
                return new HttpStatusCodeResult(HttpStatusCode.Forbidden);
            }
        }

        [Authorize]
        [HttpPost]
        public async Task<ActionResult> UpdateAdminFields(int id, int SLI_ID, string adminNote, int adminStatus)
        {
            try
            {
                // The note and status go to the provider unchecked; as in SoftDelete and Restore,
                // id and SLI_ID together name the record.
                await FutureAbsenceProvider.UpdateAdminFields(id, SLI_ID, adminNote, adminStatus);
                return Json(new { result = true });
            }
            catch (Exception)
            {
                return new HttpStatusCodeResult(HttpStatusCode.Forbidden);
            }
        }
    }
}
