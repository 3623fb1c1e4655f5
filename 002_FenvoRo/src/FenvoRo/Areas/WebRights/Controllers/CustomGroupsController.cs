/*
 * Serves the admin pages that list, create, edit and delete custom groups, and that attach
 * employees, activities and templates to a group or remove them. Each action passes its input to a
 * static method of WebRightsCustomGroupsProvider, which does all the database work, so the
 * controller holds no state of its own. The POST actions catch any exception into
 * TempData["Error"] or set a confirmation in TempData["Success"], then redirect so the next GET
 * page can show that message.
 */
using System;
using System.Web.Mvc;
using FenvoRo.Areas.WebRights.Providers;

namespace FenvoRo.Areas.WebRights.Controllers
{
    public class CustomGroupsController : Controller
    {
        public ActionResult Index()
        {
            // Only Id, Name and Description are filled here; the Employees, Activities and
            // Templates lists stay null on the Index model.
            var list = WebRightsCustomGroupsProvider.GetAllCustomGroups();

            return View(list);
        }

        /// <summary>
        /// Builds the full view model in four queries: the group row, then its employees,
        /// activities and templates. An Id with no group row makes GetCustomGroup throw, and
        /// nothing here catches it.
        /// </summary>
        public ActionResult Assign(int Id)
        {
            CustomGroup CustomGroup = WebRightsCustomGroupsProvider.GetCustomGroup(Id);
            CustomGroup.Employees = WebRightsCustomGroupsProvider.GetAllAssignedEmployees(Id);
            CustomGroup.Activities = WebRightsCustomGroupsProvider.GetAllAssignedActivities(Id);
            CustomGroup.Templates = WebRightsCustomGroupsProvider.GetAllAssignedTemplates(Id);

            return View(CustomGroup);
        }

        /// <summary>
        /// Adds one person to the group, by username and domain or by SLI id, and the provider
        /// chooses which. Redirecting to the GET Assign with the same Id reloads the three lists,
        /// so the new entry shows together with the TempData message.
        /// </summary>
        [HttpPost]
        public ActionResult Assign(int Id, string selectedSliId, string Username, string Domain)
        {
            try
            {
                WebRightsCustomGroupsProvider.AssignEmployees(Id, selectedSliId, Username, Domain);

                TempData["Success"] = $"Brugeren er nu blevet tilføjet til gruppen!";
            }
            catch (Exception ex)
            {
                // string.Join with a single object yields ex.ToString(), so the stored text holds
                // the exception type, message and stack trace, not only the message.
                TempData["Error"] = string.Join(", ", ex);
            }

            return RedirectToAction("Assign", new { Id = Id });
        }

        [HttpPost]
        public ActionResult AssignActivities(int Id, string selectedActivity)
        {
            try
            {
                // Blank ids are rejected only here, because AssignActivity inserts whatever it
                // receives. Throwing inside the try sends this case down the same
                // TempData["Error"] path as database failures.
                if (string.IsNullOrEmpty(selectedActivity))
                {
                    throw new Exception("Activity ID can not be blank.");
                }

                WebRightsCustomGroupsProvider.AssignActivity(Id, selectedActivity);

                TempData["Success"] = $"Aktiviteten er nu blevet tilføjet til gruppen!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }

            return RedirectToAction("Assign", new { Id = Id });
        }

        [HttpPost]
        public ActionResult AssignTemplates(int Id, string selectedTemplateNumber)
        {
            try
            {
                // The number is checked only for blankness and is passed on as a string, so
                // non-numeric text reaches the database insert.
                if (string.IsNullOrEmpty(selectedTemplateNumber))
                {
                    throw new Exception("Template can not be blank.");
                }

                WebRightsCustomGroupsProvider.AssignTemplate(Id, selectedTemplateNumber);

                TempData["Success"] = $"Template er nu blevet tilføjet til gruppen!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }

            return RedirectToAction("Assign", new { Id = Id });
        }

        public ActionResult Edit(int Id)
        {
            var customGroup = WebRightsCustomGroupsProvider.GetCustomGroup(Id);

            return View(customGroup);
        }

        [HttpPost]
        public ActionResult Create(string name, string description)
        {
            try
            {
                // No success message is set on this path; a failure still shows on the Index page
                // after the redirect.
                WebRightsCustomGroupsProvider.CreateCustomGroup(name, description);
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }

            return RedirectToAction("Index");
        }

        [HttpPost]
        public ActionResult Edit(int Id, string Name, string Description)
        {
            try
            {
                WebRightsCustomGroupsProvider.UpdateCustomGroup(Id, Name, Description);

                TempData["Success"] = $"{Name} - Custom group er nu rettet!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }

            return RedirectToAction("Index");
        }

        [HttpPost]
        public ActionResult Delete(int id)
        {
            try
            {
                WebRightsCustomGroupsProvider.DeleteCustomGroup(id);

                TempData["Success"] = $"Custom group er nu slettet!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }

            // An MVC action that returns null sends an empty response instead of a redirect. The
            // TempData message stays until a later request reads it.
            return null;
        }

        [HttpPost]
        public ActionResult DeleteAssignedEmployee(int id)
        {
            try
            {
                // The id is the row id of the membership link (CustomGroupEmployee.Id), not the
                // group id or the SLI id.
                WebRightsCustomGroupsProvider.DeleteAssignedEmployee(id);

                TempData["Success"] = $"Person er nu fjernet fra gruppen!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }

            return null;
        }

        [HttpPost]
        public ActionResult DeleteAssignedActivity(int id)
        {
            try
            {
                WebRightsCustomGroupsProvider.DeleteAssignedActivity(id);

                TempData["Success"] = $"Aktiviteten er nu fjernet fra gruppen!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }

            return null;
        }

        [HttpPost]
        public ActionResult DeleteAssignedTemplate(int id)
        {
            try
            {
                WebRightsCustomGroupsProvider.DeleteAssignedTemplate(id);

                TempData["Success"] = $"Templaten er nu fjernet fra gruppen!";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }

            return null;
        }
    }
}
