/*
 * Lets a user whose session holds STIL group rights search students and employees, open one
 * person's role page, and save or remove that person's roles and exclusion per institution. Index
 * merges student and employee search results into one sorted list of STILAccount rows. The GET
 * Assign loads the stored account, or builds one from the search service, and picks which
 * institution tab to show. The POST Assign and Delete first check that the posted institution ID
 * is among the session's STIL groups, then change data through AccountProvider. Status text is
 * passed to the next request in TempData, which CheckForErrors copies into ViewBag when the Assign
 * page renders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using ELDANOR.Common;
using ELDANOR.Data.Models;
using ELDANOR.Data.Models.AccountModels;
using FenvoRo.Areas.STILRoles.Providers;
using FenvoRo.Models.STIL;

namespace FenvoRo.Areas.STILRoles.Controllers
{
    public class AccountsController : Controller
    {
        public async Task<ActionResult> Index(string SearchString)
        {
            var Accounts = new List<STILAccount>();

            // A blank or whitespace search returns an empty list with a message before the session
            // is read, so no search call is made.
            if (String.IsNullOrWhiteSpace(SearchString))
            {
                TempData["Error"] = Global_asax.GetTranslationText("nothing_found_please_try_a_broader_search");
                return View(Accounts);
            }

            UserVariables UserVariablesObject = (UserVariables)Session["UserVariables"];

            // Without any STIL groups the view gets an empty list and an error instead of running
            // the searches.
            if (UserVariablesObject.STIL_Groups.Count == 0)
            {
                TempData["Error"] = "No stil groups found. Please make sure you have the correct rights";
                return View(Accounts);
            }


            // Both searches get the same session object and search text, so students and employees
            // are matched against the same terms.
            var students = await Global_asax.Search.GetStudents(UserVariablesObject, SearchString, true, false, false, int.MaxValue, false);
            var employees = await Global_asax.Search.GetEmployees(UserVariablesObject, SearchString, true, false, false, int.MaxValue, false);


            foreach (var student in students)
            {
                Accounts.Add(new STILAccount
                {
                    FirstName = student.GivenName,
                    LastName = student.Surname,
                    UserName = student.Username,
                    SLI_ID = student.SLI_ID,
                    UserType = student.UserType,
                });
            }

            foreach (var employee in employees)
            {
                Accounts.Add(new STILAccount
                {
                    FirstName = employee.GivenName,
                    LastName = employee.Surname,
                    UserName = employee.Username,
                    SLI_ID = employee.SLI_ID,
                    UserType = employee.UserType,
                });
            }

            // Sorts by first name, then last name, username and user type; for example "Anna Berg"
            // comes before "Anna Holm". A person found as both a student and an employee stays as
            // two rows.
            Accounts = Accounts.OrderBy(x => x.FirstName).ThenBy(x => x.LastName).ThenBy(x => x.UserName).ThenBy(x => x.UserType).ToList();

            // The search text is kept in ViewBag so the view can show it again with the results.
            ViewBag.SearchString = SearchString;

            return View(Accounts);
        }

        /// <summary>
        /// id is the person ID, and an UNICAccountSettings_ID of -1 means no institution tab was
        /// requested.
        /// </summary>
        public async Task<ActionResult> Assign(int id, int UNICAccountSettings_ID = -1)
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];

            var account = await AccountProvider.GetAccount(id);

            // Messages left in TempData by the POST actions before their redirect are moved into
            // ViewBag here, so this page can show them.
            CheckForErrors();

            // With no stored account, a display model is built from the student and employee
            // search services instead.
            if (account == null)
            {
                var studentSearch = await Global_asax.Search.GetStudent(id);
                var employeeSearch = await Global_asax.Search.GetEmployee(id);

                account = null;

                if (studentSearch != null)
                {
                    account = new STILAccount
                    {
                        FirstName = studentSearch.GivenName,
                        LastName = studentSearch.Surname,
                        UserName = studentSearch.Username,
                        SLI_ID = studentSearch.SLI_ID,
                        UserType = studentSearch.UserType,
                    };
                }

                // If the ID matches both a student and an employee, the employee data wins because
                // it is assigned last.
                if (employeeSearch != null)
                {
                    account = new STILAccount
                    {
                        FirstName = employeeSearch.GivenName,
                        LastName = employeeSearch.Surname,
                        UserName = employeeSearch.Username,
                        SLI_ID = employeeSearch.SLI_ID,
                        UserType = employeeSearch.UserType,
                    };
                }

                // Throws only when neither search found the person.
                if (account == null)
                {
                    throw new Exception("Person not found");
                }
            }

            // For example, with -1 and a first STIL group whose settings ID is 7, tab 7 is
            // selected, while an explicit 12 selects tab 12.
            ViewBag.SelectedTab = UNICAccountSettings_ID == -1 ? UserVariablesObject.STIL_Groups.FirstOrDefault().UNICAccountSettings_ID : UNICAccountSettings_ID;

            return View(account);
        }

        [HttpPost]
        public async Task<ActionResult> Assign(int id, int UNICAccountSettings_ID, UserTypes userType, FormCollection collection)
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];

            // The institution check sits outside the try block, so a mismatch throws instead of
            // becoming a TempData message.
            if (UserVariablesObject.STIL_Groups.FindIndex(x => x.UNICAccountSettings_ID == UNICAccountSettings_ID) < 0)
            {
                throw new Exception("Institution not found");
            }

            try
            {
                int PersonID = id;

                List<int> selectedEmployeeRoles = new List<int>();

                // Browsers post a checkbox only when it is ticked, so the key's presence means the
                // exclusion was chosen.
                bool excludeFromInstitution = collection.AllKeys.Contains("exclude-from-institution");


                // Determine if selected user exists as the given user type
                bool isAnEmployee = false;
                // isAnEmployee ends up holding whether the person exists as the posted user type,
                // for students as well as employees.
                switch (userType)
                {
                    case UserTypes.Employee:
                        isAnEmployee = await Global_asax.Search.GetEmployee(id) != null;
                        // Ticked role checkboxes arrive comma-joined, so "3,5,9" becomes [3, 5,
                        // 9]. A value that is not a number throws a FormatException, which the
                        // catch below turns into a message.
                        selectedEmployeeRoles = collection["checkbox-ansatrolle"]?.Split(',')?.Select(item => Convert.ToInt32(item))?.ToList();
                        break;

                    case UserTypes.Student:
                        isAnEmployee = await Global_asax.Search.GetStudent(id) != null;
                        selectedEmployeeRoles = collection["checkbox-elevrolle"]?.Split(',')?.Select(item => Convert.ToInt32(item))?.ToList();
                        break;
                }

                // The list is null when no checkbox of that group was posted; an empty list lets
                // the later Count checks run.
                if(selectedEmployeeRoles == null)
                {
                    selectedEmployeeRoles = new List<int>();
                }


                // If person does not exist as the given user type then delete the person from the institution
                if (!isAnEmployee)
                {
                    // A person not found as the posted type is deleted from this institution, and
                    // the action returns before any role changes.
                    await AccountProvider.DeletePerson(id, UNICAccountSettings_ID);
                    TempData["Error"] = "Invalid user type or user does not exist in database, the user has been deleted.";
                    return RedirectToAction(nameof(Assign), new { id, UNICAccountSettings_ID, userType });
                }



                // If the exclude from institution option is selected then set exclude from institution for the selected institution
                if (excludeFromInstitution)
                {
                    // The exclusion setting is saved before the role sync and does not depend on
                    // which roles were selected.
                    await AccountProvider.SetExcludeFromInstitution(PersonID, UNICAccountSettings_ID, userType);
                }

                // Else remove exclude from institution for the selected institution
                else
                {
                    await AccountProvider.RemoveExcludeFromInstitution(PersonID, UNICAccountSettings_ID);
                }

                // The account is read again after the exclusion change, so the role comparison
                // uses the current stored state.
                STILAccount stilAccount = await AccountProvider.GetAccount(PersonID);

                // Null when there is no stored account or the person has no entry for this
                // institution.
                STILInstitution stilInstitution = stilAccount?.STILinstitution.Find(x => x.UNICAccountSettings_ID == UNICAccountSettings_ID);


                if (stilInstitution != null)
                {
                    // If the input from the administrator states that there should not be any roles on the employee then delete all roles
                    if (selectedEmployeeRoles.Count == 0)
                    {
                        var savedEmployeeRoles = stilInstitution.Roles.ToList();

                        if (savedEmployeeRoles.Count > 0)
                        {
                            await AccountProvider.DeleteRoleFromPerson(PersonID, UNICAccountSettings_ID, savedEmployeeRoles);
                        }
                    }

                    // Else matching is neccesary
                    else
                    {

                        /* Find roles to delete and roles to create */

                        var savedEmployeeRoles = stilInstitution.Roles.ToList();

                        // Example: saved [1, 2, 3] and selected [2, 4] give delete [1, 3] and
                        // create [4], and role 2 is left untouched.
                        var employeeRolesDelete = savedEmployeeRoles.Except(selectedEmployeeRoles).ToList();
                        var employeeRolesCreate = selectedEmployeeRoles.Except(savedEmployeeRoles).ToList();

                        // New roles are added before old ones are deleted.
                        if (employeeRolesCreate.Count > 0)
                        {
                            await AccountProvider.AddRoleToPerson(PersonID, UNICAccountSettings_ID, employeeRolesCreate, userType);
                        }
                        if (employeeRolesDelete.Count > 0)
                        {
                            await AccountProvider.DeleteRoleFromPerson(PersonID, UNICAccountSettings_ID, employeeRolesDelete);
                        }
                        
                    }
                }

                // Else person is not added to institution and has some roles selected
                else if (selectedEmployeeRoles.Count > 0)
                {
                    // The person has no entry for this institution yet, so every selected role is
                    // added. With none selected, nothing is written.
                    await AccountProvider.AddRoleToPerson(PersonID, UNICAccountSettings_ID, selectedEmployeeRoles, userType);
                }

                TempData["Success"] = "Brugeren er nu blevet oprettet.";
                // Redirects to the GET Assign page, which shows the success text through
                // CheckForErrors.
                return RedirectToAction(nameof(Assign), new { id = PersonID, UNICAccountSettings_ID, userType });
            }
            catch (Exception ex)
            {
                // string.Join over a single exception object yields its ToString text, which
                // includes the message and the stack trace.
                TempData["Error"] = string.Join(", ", ex);
                return RedirectToAction(nameof(Assign), new { id, UNICAccountSettings_ID, userType });
            }
        }

        /// <summary>
        /// Removes the person from the given institution after the same session group check used by
        /// Assign.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> Delete(int id, int UNICAccountSettings_ID)
        {
            var UserVariablesObject = (UserVariables)Session["UserVariables"];

            if (UserVariablesObject.STIL_Groups.FindIndex(x => x.UNICAccountSettings_ID == UNICAccountSettings_ID) < 0)
            {
                throw new Exception("Institution not found");
            }

            try
            {
                await AccountProvider.DeletePerson(id, UNICAccountSettings_ID);
                TempData["Success"] = "Brugeren er nu slettet.";
            }
            catch (Exception ex)
            {
                TempData["Error"] = string.Join(", ", ex);
            }

            // Returning null makes MVC send an empty response, and the message stays in TempData
            // for the next request that reads it.
            return null;
        }

        /// <summary>
        /// Reading TempData here marks the entries for removal when the request ends, so each
        /// message is shown only once.
        /// </summary>
        private void CheckForErrors()
        {
            object TempError = TempData["Error"];
            object TempSuccess = TempData["Success"];

            if (TempError != null)
            {
                ViewBag.ErrorMessage = TempError;
            }
            if (TempSuccess != null)
            {
                ViewBag.SuccessMessage = TempSuccess;
            }
        }
    }
}
