/*
 * Serves the pages and JSON endpoints that manage access groups: listing, creating, editing and
 * deleting them, and attaching employees, custom groups, activities and templates to one. All
 * reads and writes go through the static WebRightsAccessGroupsProvider, and
 * WebRightsCustomGroupsProvider is used when a lookup concerns a custom group instead. The *_Read
 * actions feed pickers by returning candidates not yet linked to a group. Each POST that adds an
 * assignment redirects back to Assign for the same Id. Outcomes reach the next request through
 * TempData["Success"] or TempData["Error"] rather than the response body.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using ELDANOR.Data.Controllers;
using ELDANOR.Data.Models;
using FenvoRo.Areas.Admin.Controllers;
using FenvoRo.Areas.Schedule.Statics;
using FenvoRo.Areas.WebRights.Providers;
using FenvoRo.SchedulingDev;
using FenvoRo.Searches;
using Utilities;

namespace FenvoRo.Areas.WebRights.Controllers
{
    /// <summary>
    /// Holds no fields, so each request rebuilds its data from the providers, Session and TempData.
    /// </summary>
    public class AccessGroupsController : Controller
    {
        /// <summary>
        /// Passes the provider's full list of access groups to the view unchanged.
        /// </summary>
        public ActionResult Index()
        {
            var model = WebRightsAccessGroupsProvider.GetAllAccessGroups();
            return View(model);
        }

        /// <summary>
        /// Returns employees matching text who are not yet assigned to group Id. A type of "access"
        /// reads current assignments from the access-group provider; any other value, including
        /// null, reads them from the custom-group provider, so one endpoint serves both group
        /// kinds. When Session holds no UserVariables, a fresh instance is used.
        /// </summary>
        public async Task<JsonResult> Employees_Read(string text, int Id, string type)
        {
            var currentEmployees = type == "access" ? WebRightsAccessGroupsProvider.GetAllAssignedEmployees(Id) : WebRightsCustomGroupsProvider.GetAllAssignedEmployees(Id);
            UserVariables vars = (UserVariables)HttpContext.Session["UserVariables"] ?? new UserVariables();
            // Exclusion compares SLI_ID only: with assigned IDs 5 and 7 and search hits 5 and 6,
            // only 6 is returned. The Where is deferred, so the assigned ID list is re-projected
            // for each hit when the result is enumerated during serialisation.
            var res = (await Global_asax.Search.GetEmployees(vars, text, true, false, false))
                .Select(a => new { SLI_ID = a.SLI_ID, Username = a.Username, GivenName = a.GivenName, LastName = a.Surname, Image = a.Image })
                .Where(x => !currentEmployees.Select(a => a.SLI_ID).Contains(x.SLI_ID));

            return Json(res, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Follows the same pattern as Employees_Read for activities, excluding by ActivityID and
        /// keeping four fields for the picker.
        /// </summary>
        public async Task<JsonResult> Activities_Read(string text, int Id, string type)
        {
            var currentActivities = type == "access" ? WebRightsAccessGroupsProvider.GetAllAssignedActivities(Id) : WebRightsCustomGroupsProvider.GetAllAssignedActivities(Id);
            UserVariables vars = (UserVariables)HttpContext.Session["UserVariables"] ?? new UserVariables();
            var res = (await Global_asax.Search.GetActivities(vars, text, true, false))
                .Select(a => new { ActivityID = a.ActivityID, Activity = a.Activity, ShortDescription = a.ShortDescription, Fullname = a.Fullname })
                .Where(x => !currentActivities.Select(a => a.ActivityID).Contains(x.ActivityID));

            return Json(res, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Offers custom groups not yet linked to access group Id whose Name contains text,
        /// ignoring case. A null text becomes the empty string, which IndexOf finds at 0, so every
        /// unlinked group is returned. Exclusion relies on Contains over the group objects rather
        /// than on an ID comparison.
        /// </summary>
        public JsonResult CustomGroups_Read(string text, int Id)
        {
            var currentCustomGroups = WebRightsAccessGroupsProvider.GetAllCustomGroups(Id);
            var res = WebRightsCustomGroupsProvider.GetAllCustomGroups().Where(x => x.Name.IndexOf(text ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0 && !currentCustomGroups.Contains(x)).ToList();
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Candidates come from the configuration table, filtered by a case-insensitive Name match
        /// and excluded by Number against templates already assigned to the access or custom group
        /// chosen by type.
        /// </summary>
        public JsonResult Templates_Read(string text, int Id, string type)
        {
            var currentTemplates = type == "access" ? WebRightsAccessGroupsProvider.GetAllAssignedTemplates(Id) : WebRightsCustomGroupsProvider.GetAllAssignedTemplates(Id);
            var res = WebRightsCustomGroupsProvider.GetAllConfigurationTable().Where(x => x.Name.IndexOf(text ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0 && !currentTemplates.Select(a => a.Number).Contains(x.Number)).ToList();
            return Json(res, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Requires GetAccessGroup to return a group, since its four assignment lists are set
        /// directly before the view renders the current members.
        /// </summary>
        public ActionResult Assign(int Id)
        {
            var group = WebRightsAccessGroupsProvider.GetAccessGroup(Id);
            group.customGroups = WebRightsAccessGroupsProvider.GetAllCustomGroups(Id);
            group.Activities = WebRightsAccessGroupsProvider.GetAllAssignedActivities(Id);
            group.Employees = WebRightsAccessGroupsProvider.GetAllAssignedEmployees(Id);
            group.Templates = WebRightsAccessGroupsProvider.GetAllAssignedTemplates(Id);
            return View(group);
        }
        /// <summary>
        /// Adds one employee to group Id. Any exception is caught, and string.Join over that single
        /// object yields ex.ToString(), which includes the stack trace, for TempData["Error"]. The
        /// redirect to the GET Assign reloads the page with the new member and the message.
        /// </summary>
        [HttpPost]
        public ActionResult Assign(int Id, string selectedSliId, string Username, string Domain)
        {
            try
            {
                WebRightsAccessGroupsProvider.AssignEmployees(Id, selectedSliId, Username, Domain);
                TempData["Success"] = "Brugeren er nu blevet tilføjet til gruppen!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }
            return RedirectToAction("Assign", new { Id });
        }
        [HttpPost]
        public ActionResult AssignCustomGroup(int Id, int selectedCustomGroupId)
        {
            try
            {
                // An id of 0 counts as no selection; the thrown exception lands in the same catch,
                // so nothing is assigned and the message reaches TempData["Error"].
                if (selectedCustomGroupId == 0)
                {
                    throw new Exception("Missing values in required fields.");
                }

                WebRightsAccessGroupsProvider.AssignCustomGroup(Id, selectedCustomGroupId);
                TempData["Success"] = "Custom group er nu blevet tilføjet til gruppen!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }
            return RedirectToAction("Assign", new { Id });
        }

        [HttpPost]
        public ActionResult AssignActivities(int Id, string selectedActivity)
        {
            try
            {
                // A null or empty activity ID is rejected before the provider call and reported
                // through the shared catch.
                if (string.IsNullOrEmpty(selectedActivity))
                {
                    throw new Exception("Activity ID can not be blank.");
                }

                WebRightsAccessGroupsProvider.AssignActivity(Id, selectedActivity);
                TempData["Success"] = "Aktiviteten er nu blevet tilføjet til gruppen!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }

            return RedirectToAction("Assign", new { Id});
        }
        [HttpPost]
        public ActionResult AssignTemplates(int Id, string selectedTemplateNumber)
        {
            try
            {
                // A null or empty template number is rejected the same way before AssignTemplate
                // runs.
                if (string.IsNullOrEmpty(selectedTemplateNumber))
                {
                    throw new Exception("Template can not be blank.");
                }

                WebRightsAccessGroupsProvider.AssignTemplate(Id, selectedTemplateNumber);
                TempData["Success"] = "Template er nu blevet tilføjet til gruppen!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }

            return RedirectToAction("Assign", new { Id });
        }

        /// <summary>
        /// If loading the group throws, the user goes back to Index with the error instead of
        /// seeing an edit form.
        /// </summary>
        public ActionResult Edit(int Id)
        {
            try
            {
                var model = WebRightsAccessGroupsProvider.GetAccessGroup(Id);
                return View(model);
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
                return RedirectToAction("Index");
            }
        }

        /// <summary>
        /// Name and description are not checked here; anything the provider rejects surfaces as
        /// TempData["Error"] on Index.
        /// </summary>
        [HttpPost]
        public ActionResult Create(string name, string description)
        {
            try
            {
                WebRightsAccessGroupsProvider.CreateAccessGroup(name, description);
                TempData["Success"] = "Access group created successfully!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }
            return RedirectToAction("Index");
        }

        /// <summary>
        /// The success message uses the posted Name, not a value read back from the provider.
        /// </summary>
        [HttpPost]
        public ActionResult Edit(int Id, string Name, string Description)
        {
            try
            {
                WebRightsAccessGroupsProvider.UpdateAccessGroup(Id, Name, Description);
                TempData["Success"] = Name + " - Custom group er nu rettet!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }
            return RedirectToAction("Index");
        }

        /// <summary>
        /// Returning null gives an empty response with no redirect; the TempData message set here
        /// stays until a later request reads it.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(int id)
        {
            try
            {
                WebRightsAccessGroupsProvider.DeleteAccessGroup(id);
                TempData["Success"] = "Custom group er nu slettet!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }
            return null;
        }

        /// <summary>
        /// Passes one id straight to the provider, unlike the group Id and employee values used
        /// when assigning; the response is empty, as in Delete.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteAssignedEmployee(int id)
        {
            try
            {
                WebRightsAccessGroupsProvider.DeleteAssignedEmployee(id);
                TempData["Success"] = "Person er nu fjernet fra gruppen!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }
            return null;
        }
        /// <summary>
        /// Same shape as DeleteAssignedEmployee, for a custom-group link, with an empty response.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteAssignedCustomGroup(int id)
        {
            try
            {
                WebRightsAccessGroupsProvider.DeleteAssignedCustomGroup(id);
                TempData["Success"] = "Custom group er nu fjernet fra gruppen!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }
            return null;
        }
        /// <summary>
        /// Same shape as DeleteAssignedEmployee, for an activity link, with the outcome left in
        /// TempData.
        /// </summary>
        [HttpPost]
        public ActionResult DeleteAssignedActivity(int id)
        {
            try
            {
                WebRightsAccessGroupsProvider.DeleteAssignedActivity(id);
                TempData["Success"] = "Aktiviteten er nu fjernet fra gruppen!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }
            return null;
        }
        /// <summary>
        /// Same shape as DeleteAssignedEmployee, for a template link; any provider exception
        /// becomes TempData["Error"].
        /// </summary>
        [HttpPost]
        public ActionResult DeleteAssignedTemplate(int id)
        {
            try
            {
                WebRightsAccessGroupsProvider.DeleteAssignedTemplate(id);
                TempData["Success"] = "Templaten er nu fjernet fra gruppen!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }
            return null;
        }
    }
}
