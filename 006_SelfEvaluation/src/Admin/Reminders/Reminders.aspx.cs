/*
 * Sends reminder emails to submitters and/or reviewers within a department, division and
 * subdivision chosen from cascading drop-downs. OnPreInit requires a logged-in user. OnInit takes
 * the selected ids from the raw posted form on a postback, or from the query string and plugin
 * templates on the first load. OnLoad then rebuilds each drop-down, limited by the user's
 * administrator assignments, and adjusts the selected ids to what is actually listed. The send
 * handler runs after that, so it validates and sends using those adjusted ids, and shows only the
 * sends that did not succeed.
 */
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Domain.ValueTypes;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;

namespace SelfEvaluation.Admin.Reminders
{
    public partial class Reminders : System.Web.UI.Page
    {
        /// <summary>
        /// The earliest page event, so currentUser is set before OnInit and OnLoad read it.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            currentUser = UserSession.Current.LoginUser;
            if (currentUser == null)
            {
                Response.Redirect(String.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
            }
        }

        protected override void OnInit(EventArgs e)
        {
            if (this.Page.IsPostBack)
            {
                // The values are read straight from Request.Form because, during Init, posted data
                // has not yet been loaded into the controls, and the lists themselves are rebuilt
                // in OnLoad.
                selectedDepartmentId = Request.Form[ddlDepartment.UniqueID].ToNullableInt();
                selectedDivisionId = Request.Form[ddlDivision.UniqueID].ToNullableInt();
                selectedSubdivisionId = Request.Form[ddlSubdivision.UniqueID].ToNullableInt();
            }
            else
            {
                selectedDepartmentId = Request.QueryString["departmentId"].ToNullableInt();
                selectedDivisionId = Request.QueryString["divisionId"].ToNullableInt();
                selectedSubdivisionId = Request.QueryString["subdivisionId"].ToNullableInt();

                // Templates are loaded only on the first request. On postbacks the text boxes keep
                // whatever text the user submitted.
                IAdministrationPlugin plugin = PluginLoader.GetAdministrationPlugin();
                tbSubmittersTemplate.Text = plugin.GetReminderToSubmittersTemplate();
                tbReviewersTemplate.Text = plugin.GetReminderToReviewersTemplate();
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Fix encoded HTML in template textbox.
            if (this.Page.IsPostBack)
            {
                tbSubmittersTemplate.Text = Server.HtmlDecode(tbSubmittersTemplate.Text);
                tbReviewersTemplate.Text = Server.HtmlDecode(tbReviewersTemplate.Text);
            }

            DepartmentRepository departmentRepository = new DepartmentRepository();
            List<Department> departments = departmentRepository.GetAll();

            AdministratorAssignmentRepository assignmentRepository = new AdministratorAssignmentRepository();
            List<AdministratorAssignment> assignments = assignmentRepository.GetForUser(currentUser.Id);

            // Filling the department list can replace selectedDepartmentId, so it must run before
            // the division check below. The same applies to the division list before the
            // subdivision check.
            PopulateDepartmentList(departments, assignments);

            if (selectedDepartmentId.HasValue)
            {
                // The lookup uses the same department list the drop-down was built from, so a
                // selected id taken from the drop-down is found here.
                Department currentDepartment = departments.FirstOrDefault(x => x.Id == selectedDepartmentId.Value);
                PopulateDivisionList(currentDepartment.Divisions.ToList(), assignments);

                if (selectedDivisionId.HasValue)
                {
                    Division currentDivision = currentDepartment.Divisions.FirstOrDefault(x => x.Id == selectedDivisionId.Value);
                    PopulateSubdivisionList(currentDivision.Subdivisions.ToList(), assignments);
                }
                else
                {
                    // Without a division there are no subdivisions to offer, so the stale list is
                    // emptied rather than kept from an earlier request.
                    ddlSubdivision.Items.Clear();
                }
            }
            else
            {
                ddlDivision.Items.Clear();
                ddlSubdivision.Items.Clear();
            }
        }

        protected void btnSendReminders_Click(object sender, EventArgs e)
        {
            List<String> errors = ValidateForm();

            if (errors.Count == 0)
            {
                IAdministrationPlugin plugin = PluginLoader.GetAdministrationPlugin();

                List<SendEmailResult> allResults = new List<SendEmailResult>();

                // Only non-success results are kept. For example, if 10 reminders go out and 2
                // fail, the error grid lists just those 2.
                if (cbSubmitters.Checked)
                {
                    String template = Server.HtmlDecode(tbSubmittersTemplate.Text);
                    plugin.SaveReminderToSubmittersTemplate(template);
                    List<SendEmailResult> results = plugin.SendReminderToSubmitters(currentUser, selectedDepartmentId, selectedDivisionId, selectedSubdivisionId, template);

                    allResults.AddRange(results.Where(x => x.Status != SendEmailStatus.Success));
                }

                if (cbReviewers.Checked)
                {
                    String template = Server.HtmlDecode(tbReviewersTemplate.Text);
                    plugin.SaveReminderToReviewersTemplate(tbReviewersTemplate.Text);
                    List<SendEmailResult> results = plugin.SendReminderToReviewers(currentUser, selectedDepartmentId, selectedDivisionId, selectedSubdivisionId, template);
                    
                    allResults.AddRange(results.Where(x => x.Status != SendEmailStatus.Success));
                }

                // The result panel is shown after any send. The error panel appears only when at
                // least one send failed.
                pnlSetup.Visible = false;
                pnlResult.Visible = true;

                if (allResults.Count > 0)
                {
                    pnlErrors.Visible = true;
                    rgErrors.DataSource = allResults;
                    rgErrors.DataBind();
                }
            }
            else
            {
                PageExtensions.FlashErrors(this, pnlFlash, errors);
            }
        }

        protected void btnDone_Click(object sender, EventArgs e)
        {
            Response.Redirect("~/Admin/Home.aspx");
        }

        /// <summary>
        /// System Administrators see every department. Anyone else sees a department only if they
        /// hold an assignment in it at any level.
        /// </summary>
        private void PopulateDepartmentList(List<Department> departments, List<AdministratorAssignment> assignments)
        {
            ddlDepartment.Items.Clear();
            foreach (Department department in departments)
            {
                if (currentUser.UserType == "System Administrator" || assignments.Count(x => x.Department.Id == department.Id) > 0)
                    ddlDepartment.Items.Add(new ListItem(department.Name, department.Id.ToString()));
            }

            // Keeps the earlier choice if it is still listed. Otherwise it adopts the drop-down's
            // SelectedValue, which is its first item when none is selected. For example, a
            // query-string id the user isn't assigned to falls back to their first listed
            // department.
            if (selectedDepartmentId.HasValue && ddlDepartment.Items.FindByValue(selectedDepartmentId.ToString()) != null)
            {
                ddlDepartment.SelectedValue = selectedDepartmentId.Value.ToString();
            }
            else
            {
                selectedDepartmentId = ddlDepartment.SelectedValue.ToNullableInt();
            }
        }

        private void PopulateDivisionList(List<Division> divisions, List<AdministratorAssignment> assignments)
        {
            ddlDivision.Items.Clear();
            // The whole division list is shown to System Administrators and to holders of a
            // department-level assignment for the selected department. Everyone else sees only the
            // divisions named in their own assignments.
            if (currentUser.UserType == "System Administrator" || assignments.Count(x => x.Department.Id == selectedDepartmentId && x.Division == null) > 0)
            {
                foreach (Division division in divisions)
                {
                    ddlDivision.Items.Add(new ListItem(division.Name, division.Id.ToString()));
                }
            }
            else
            {
                foreach (Division division in divisions)
                {
                    if (assignments.Count(x => x.Division != null && x.Division.Id == division.Id) > 0)
                    {
                        ddlDivision.Items.Add(new ListItem(division.Name, division.Id.ToString()));
                    }
                }
            }

            if (selectedDivisionId.HasValue && ddlDivision.Items.FindByValue(selectedDivisionId.ToString()) != null)
            {
                ddlDivision.SelectedValue = selectedDivisionId.Value.ToString();
            }
            else
            {
                selectedDivisionId = ddlDivision.SelectedValue.ToNullableInt();
            }
        }

        private void PopulateSubdivisionList(List<Subdivision> subdivisions, List<AdministratorAssignment> assignments)
        {
            ddlSubdivision.Items.Clear();
            // The whole subdivision list is shown to System Administrators, to department-level
            // assignees, and to holders of a division-level assignment with no subdivision.
            if (currentUser.UserType == "System Administrator" || assignments.Count(x => x.Department.Id == selectedDepartmentId && x.Division == null) > 0 || assignments.Count(x => x.Division != null && x.Division.Id == selectedDivisionId && x.Subdivision == null) > 0)
            {
                // An "Any" entry with an empty value is put first, so the fallback below selects
                // it when no earlier subdivision is kept.
                if (subdivisions.Count > 0)
                    ddlSubdivision.Items.Add(new ListItem("Any", String.Empty));

                foreach (Subdivision subdivision in subdivisions)
                {
                    ddlSubdivision.Items.Add(new ListItem(subdivision.Name, subdivision.Id.ToString()));
                }
            }
            else
            {
                foreach (Subdivision subdivision in subdivisions)
                {
                    if (assignments.Count(x => x.Subdivision != null && x.Subdivision.Id == subdivision.Id) > 0)
                    {
                        ddlSubdivision.Items.Add(new ListItem(subdivision.Name, subdivision.Id.ToString()));
                    }
                }
            }

            if (selectedSubdivisionId.HasValue && ddlSubdivision.Items.FindByValue(selectedSubdivisionId.ToString()) != null)
            {
                ddlSubdivision.SelectedValue = selectedSubdivisionId.Value.ToString();
            }
            else
            {
                selectedSubdivisionId = ddlSubdivision.SelectedValue.ToNullableInt();
            }
        }

        /// <summary>
        /// A department is always required. A division is required only when the division list has
        /// entries, and a subdivision is never required.
        /// </summary>
        private List<String> ValidateForm()
        {
            List<String> errors = new List<String>();

            int? departmentId = FormValue.ToNullableInt(ddlDepartment.SelectedValue);
            int? divisionId = FormValue.ToNullableInt(ddlDivision.SelectedValue);

            if (!departmentId.HasValue)
            {
                errors.Add("You must select a department for this reminder.");
            }

            if (ddlDivision.Items.Count > 0 && !divisionId.HasValue)
            {
                errors.Add("You must select a division for this reminder.");
            }

            return errors;
        }

        /// <summary>
        /// Selected-id state: set in OnInit, possibly replaced by the Populate methods in OnLoad,
        /// and read by the send handler.
        /// </summary>
        private User currentUser = null;
        private int? selectedDepartmentId = null;
        private int? selectedDivisionId = null;
        private int? selectedSubdivisionId = null;
    }
}
