/*
 * Builds an admin report of how far evaluation workflows have progressed: a nested HTML table of
 * item counts per organizational unit and workflow position, with optional per-person rows, which
 * can also be streamed as an Excel download. Pre-init checks the login and user type. Init reads
 * the department, division, subdivision and year choices from the posted form or the query string.
 * Load rebuilds the three cascading drop-downs from repository data and the user's administrator
 * assignments, and replaces any choice the user may not pick. The run and export handlers then
 * fetch items from the administration plugin and emit rows, starting at the narrowest selected
 * unit; the current user and the selected-value fields carry state between these lifecycle stages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

using Telerik.Web.UI;
using HtmlAgilityPack;

using SelfEvaluation.Helpers;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Plugins;

namespace SelfEvaluation.Admin.Reports
{
    public partial class WorkflowProgress : System.Web.UI.Page
    {
        /// <summary>
        /// Set in OnPreInit, before any other handler runs. Load, the population methods and
        /// RunReport all read it without a null check, relying on the redirect having stopped the
        /// request when no user is logged in.
        /// </summary>
        private User currentUser = null;

        /// <summary>
        /// The selected ids are parsed in OnInit and may be overwritten by the Populate*List
        /// methods. RunReport reads them afterwards. Null means no unit was chosen at that level.
        /// </summary>
        private int? selectedDepartmentId = null;
        private int? selectedDivisionId = null;
        private int? selectedSubdivisionId = null;
        private int? selectedYear = null;


        /// <summary>
        /// Runs earliest in the page lifecycle, so unauthorised requests are turned away before any
        /// repository or plugin work is done.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            currentUser = UserSession.Current.LoginUser;
            if (currentUser == null)
            {
                // Response.Redirect(string) ends the response by aborting the request. That is why
                // the user-type test below is never reached with a null user.
                Response.Redirect(string.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
            }

            // Only these two user types may view the report. Any other logged-in user is sent to
            // the admin home page.
            if (currentUser.UserType != "System Administrator" && currentUser.UserType != "Faculty Administrator")
            {
                Response.Redirect("~/Admin/Home.aspx");
            }
        }

        /// <summary>
        /// Posted control values are not yet loaded into the controls during Init. The selections
        /// are therefore read straight from Request.Form using each control's UniqueID, which is
        /// the form field name.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // The year is only known on a postback. On the first request the year list is filled
            // instead, and selectedYear stays null until the form is posted.
            if (Page.IsPostBack == true)
            {
                selectedYear = FormValue.ToNullableInt(Request.Form, this.ddlYear.UniqueID);
            }
            else
            {
                PopulateYearList();
            }

            // The posted drop-down value takes precedence; the query string (departmentId,
            // divisionId, subdivisionId) supplies a starting selection when nothing was posted.
            // For example, a link with ?departmentId=5 on a first visit yields
            // selectedDepartmentId 5.
            selectedDepartmentId = Request.Form[this.ddlDepartment.UniqueID].ToNullableInt();
            if (selectedDepartmentId == null) selectedDepartmentId = Request.QueryString["departmentId"].ToNullableInt();
            selectedDivisionId = FormValue.ToNullableInt(Request.Form, this.ddlDivision.UniqueID);
            if (selectedDivisionId == null) selectedDivisionId = FormValue.ToNullableInt(Request.QueryString, "divisionId");
            selectedSubdivisionId = FormValue.ToNullableInt(Request.Form, this.ddlSubdivision.UniqueID);
            if (selectedSubdivisionId == null) selectedSubdivisionId = FormValue.ToNullableInt(Request.QueryString, "subdivisionId");
        }

        /// <summary>
        /// Load runs before the button click handlers. RunReport therefore always sees selections
        /// that have already been checked against the rebuilt drop-downs.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            DepartmentRepository departmentRepository = new DepartmentRepository();
            // The department hierarchy and the user's assignments are reloaded on every request.
            // The lists are rebuilt from them each time.
            List<Department> departments = departmentRepository.GetAll();
            AdministratorAssignmentRepository administratorAssignmentRepository = new AdministratorAssignmentRepository();
            List<AdministratorAssignment> administratorAssignments = administratorAssignmentRepository.GetForUser(currentUser.Id);

            // This must come before the null check below, because PopulateDepartmentList may
            // replace selectedDepartmentId with whatever the rebuilt list ends up selecting.
            PopulateDepartmentList(departments, administratorAssignments);

            if (selectedDepartmentId != null)
            {
                Department selectedDepartment = departments.FirstOrDefault(x => x.Id == selectedDepartmentId.Value);
                // The division list is built from the chosen department's own divisions.
                // PopulateDivisionList can likewise reset selectedDivisionId before it is tested
                // below.
                PopulateDivisionList(selectedDepartment.Divisions.ToList<Division>(), administratorAssignments);
                if (selectedDivisionId != null)
                {
                    Division selectedDivision = selectedDepartment.Divisions.FirstOrDefault(x => x.Id == selectedDivisionId.Value);
                    PopulateSubdivisionList(selectedDivision.Subdivisions.ToList<Subdivision>(), administratorAssignments);
                }
                else
                {
                    // With no division chosen there are no subdivisions to offer, so a previously
                    // filled list is emptied.
                    ddlSubdivision.Items.Clear();
                }
            }
            else
            {
                // With no department chosen, both dependent lists are emptied so stale choices are
                // not shown.
                ddlDivision.Items.Clear();
                ddlSubdivision.Items.Clear();
            }
        }

        /// <summary>
        /// All rows are produced by RunReport into tblResponseCounts, which the page then renders
        /// as usual.
        /// </summary>
        protected void btnRun_Click(object sender, EventArgs e)
        {
            RunReport();
        }

        /// <summary>
        /// Exports the same table that Run shows, as HTML served with an Excel content type instead
        /// of the full page.
        /// </summary>
        protected void btnExport_Click(object sender, EventArgs e)
        {
            RunReport();
            // Clearing first discards anything already buffered, so the download holds only the
            // rendered table.
            Response.Clear();
            Response.ContentType = "application/vnd.ms-excel";
            Response.AddHeader("Content-Disposition", "inline;filename=Export.xls");
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            // Renders just the report table into the string writer. The rest of the page markup is
            // not included.
            this.tblResponseCounts.RenderControl(htmlWrite);
            Response.Write(stringWrite.ToString());
            // Response.End stops the request here, so the normal page render does not append the
            // whole page after the table.
            Response.End();
        }

        /// <summary>
        /// Fetches all report items for the chosen department, division, type and year. It then
        /// picks the narrowest selected unit as the root of the row hierarchy, always starting at
        /// level 1.
        /// </summary>
        private void RunReport()
        {
            // The exclude-secondary option is a Yes/No drop-down; any value other than "Yes"
            // counts as false.
            bool excludeSecondary = this.ddlExcludeSecondary.SelectedValue == "Yes";

            DepartmentRepository departmentRepository = new DepartmentRepository();
            List<Department> departments = departmentRepository.GetAll();

            IAdministrationPlugin adminPlugin = PluginLoader.GetAdministrationPlugin();
            // The subdivision argument is always null, so the plugin returns items for the whole
            // division. The subdivision filter is applied locally by SubdivisionRows.
            // selectedYear.Value requires a year to have been posted, which a button click
            // provides.
            List<WorkflowProgressReportItem> userCounts = adminPlugin.GetWorkflowProgressReportItems(this.currentUser, this.selectedDepartmentId, this.selectedDivisionId, null, this.ddlReviewType.SelectedValue, excludeSecondary, this.selectedYear.Value);

            // The subdivision is found by walking department, then division, then subdivision, so
            // both parent ids must be set. A subdivision id alone does not select this branch.
            if (selectedSubdivisionId != null && selectedDivisionId != null) // load the heirarchy at the subdivision level
            {
                Department department = departments.FirstOrDefault(x => x.Id == this.selectedDepartmentId);
                Division division = department.Divisions.FirstOrDefault(x => x.Id == this.selectedDivisionId);
                Subdivision subdivision = division.Subdivisions.FirstOrDefault(x => x.Id == this.selectedSubdivisionId);
                SubdivisionRows(userCounts, subdivision, 1);
            }
            else if (selectedDivisionId != null) // load the heirarchy at the division level
            {
                Department department = departments.FirstOrDefault(x => x.Id == this.selectedDepartmentId);
                Division division = department.Divisions.FirstOrDefault(x => x.Id == this.selectedDivisionId);
                DivisionRows(userCounts, division, 1);
            }
            else if (selectedDepartmentId != null) // load the heirarchy at the department level
            {
                Department department = departments.FirstOrDefault(x => x.Id == this.selectedDepartmentId);
                DepartmentRows(userCounts, department, 1);
            }
            else // load the heirarchy at the whole university level
            {
                // Reached when no department id survives population, for example when a System
                // Administrator leaves "Any" selected. Every department then gets its own block of
                // rows, in repository order.
                foreach (Department department in departments)
                {
                    DepartmentRows(userCounts, department, 1);
                }
            }
        }

        #region report row rendering empries

        /// <summary>
        /// Writes a heading row for the department and then one count row per workflow position.
        /// Every item with this department id is included, whatever its division or subdivision.
        /// The heading counts all such items, so items whose Position matches none of the six
        /// strings add to the heading but to no position row. With level 1, for example, the
        /// heading gets class "level1 sectionHeading", position rows "level2", user rows "level3"
        /// and users under a delegate "level4".
        /// </summary>
        private void DepartmentRows(List<WorkflowProgressReportItem> userCounts, Department department, int level)
        {
            int count = userCounts.Count(x => x.DepartmentId == department.Id);
            tblResponseCounts.Rows.Add(GetNewRow("level" + level.ToString() + " sectionHeading", department.Name, count));

            // Not Started
            List<WorkflowProgressReportItem> notStarted = userCounts.Where(x => x.DepartmentId == department.Id && x.Position == "Not Started").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "Not Started", notStarted.Count));
            // Per-person rows are added only when the show-users option is exactly "Yes".
            // Otherwise only counts appear.
            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (WorkflowProgressReportItem notStartedItem in notStarted)
                {
                    tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 2).ToString(), notStartedItem, 1));
                }
            }

            // Started
            List<WorkflowProgressReportItem> started = userCounts.Where(x => x.DepartmentId == department.Id && x.Position == "Started").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "Started", started.Count));
            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (WorkflowProgressReportItem startedItem in started)
                {
                    tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 2).ToString(), startedItem, 1));
                }
            }

            // at Delegate
            List<WorkflowProgressReportItem> atDelegate = userCounts.Where(x => x.DepartmentId == department.Id && x.Position == "At Delegate").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "At Delegate", atDelegate.Count));

            // proxies on delegate worksteps across evals for this department
            IEnumerable<IGrouping<string, WorkflowProgressReportItem>> byDelegates = atDelegate.GroupBy(x => x.StepUserDisplayName).OrderBy(x => x.Key);
            foreach (IGrouping<string, WorkflowProgressReportItem> delegateGroup in byDelegates)
            {
                tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 2).ToString(), delegateGroup.Key, delegateGroup.Count()));
                if (this.ddlShowUsers.SelectedValue == "Yes")
                {
                    foreach (WorkflowProgressReportItem atDelegateItem in delegateGroup.OrderBy(x => x.UserDisplayName))
                    {
                        tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 3).ToString(), atDelegateItem, 1));
                    }
                }
            }

            // at Division Chief
            List<WorkflowProgressReportItem> atDivisionChief = userCounts.Where(x => x.DepartmentId == department.Id && x.Position == "At Division Chief").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "At Division Chief", atDivisionChief.Count));
            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (WorkflowProgressReportItem atDivisionChiefItem in atDivisionChief)
                {
                    tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 2).ToString(), atDivisionChiefItem, 1));
                }
            }

            // at Department Chair
            List<WorkflowProgressReportItem> atDeptChair = userCounts.Where(x => x.DepartmentId == department.Id && x.Position == "At Department Chair").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "At Department Chair", atDeptChair.Count));
            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (WorkflowProgressReportItem atDeptChairItem in atDeptChair)
                {
                    tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 2).ToString(), atDeptChairItem, 1));
                }
            }

            // Completed
            List<WorkflowProgressReportItem> completed = userCounts.Where(x => x.DepartmentId == department.Id && x.Position == "Completed").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "Completed", completed.Count));
            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (WorkflowProgressReportItem completedItem in completed)
                {
                    tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 2).ToString(), completedItem, 1));
                }
            }
        }

        /// <summary>
        /// Like DepartmentRows, but filtered by division id, followed by a nested block for each
        /// subdivision. The heading counts every item in the division, while the position rows keep
        /// only items with no subdivision. For example, a division with 10 items, 4 of them in
        /// subdivisions, shows 10 on the heading and at most 6 across its own position rows; the
        /// other 4 appear under their subdivision blocks.
        /// </summary>
        private void DivisionRows(List<WorkflowProgressReportItem> userCounts, Division division, int level)
        {
            int count = userCounts.Count(x => x.DivisionId == division.Id);
            tblResponseCounts.Rows.Add(GetNewRow("level" + level.ToString() + " sectionHeading", division.Name, count));

            // The SubdivisionId == null filter stops items from being counted both here and again
            // in the subdivision blocks emitted at the end.
            List<WorkflowProgressReportItem> notStarted = userCounts.Where(x => x.DivisionId == division.Id && x.SubdivisionId == null && x.Position == "Not Started").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "Not Started", notStarted.Count));
            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (WorkflowProgressReportItem notStartedItem in notStarted)
                {
                    tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 2).ToString(), notStartedItem, 1));
                }
            }

            List<WorkflowProgressReportItem> started = userCounts.Where(x => x.DivisionId == division.Id && x.SubdivisionId == null && x.Position == "Started").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "Started", started.Count));
            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (WorkflowProgressReportItem startedItem in started)
                {
                    tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 2).ToString(), startedItem, 1));
                }
            }

            List<WorkflowProgressReportItem> atDelegate = userCounts.Where(x => x.DivisionId == division.Id && x.SubdivisionId == null && x.Position == "At Delegate").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "At Delegate", atDelegate.Count));

            // proxies on delegate worksteps across evals for this division
            IEnumerable<IGrouping<string, WorkflowProgressReportItem>> byDelegates = atDelegate.GroupBy(x => x.StepUserDisplayName).OrderBy(x => x.Key);
            foreach (IGrouping<string, WorkflowProgressReportItem> delegateGroup in byDelegates)
            {
                tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 2).ToString(), delegateGroup.Key, delegateGroup.Count()));
                if (this.ddlShowUsers.SelectedValue == "Yes")
                {
                    foreach (WorkflowProgressReportItem atDelegateItem in delegateGroup.OrderBy(x => x.UserDisplayName))
                    {
                        tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 3).ToString(), atDelegateItem, 1));
                    }
                }
            }

            List<WorkflowProgressReportItem> atDivisionChief = userCounts.Where(x => x.DivisionId == division.Id && x.SubdivisionId == null && x.Position == "At Division Chief").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "At Division Chief", atDivisionChief.Count));
            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (WorkflowProgressReportItem atDivisionChiefItem in atDivisionChief)
                {
                    tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 2).ToString(), atDivisionChiefItem, 1));
                }
            }

            List<WorkflowProgressReportItem> atDeptChair = userCounts.Where(x => x.DivisionId == division.Id && x.SubdivisionId == null && x.Position == "At Department Chair").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "At Department Chair", atDeptChair.Count));
            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (WorkflowProgressReportItem atDeptChairItem in atDeptChair)
                {
                    tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 2).ToString(), atDeptChairItem, 1));
                }
            }

            List<WorkflowProgressReportItem> completed = userCounts.Where(x => x.DivisionId == division.Id && x.SubdivisionId == null && x.Position == "Completed").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "Completed", completed.Count));
            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (WorkflowProgressReportItem completedItem in completed)
                {
                    tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 2).ToString(), completedItem, 1));
                }
            }

            // Subdivisions are nested one level deeper. With a division at level 1, each
            // subdivision heading gets "level2 sectionHeading" and its position rows "level3".
            foreach (Subdivision subdivision in division.Subdivisions)
            {
                SubdivisionRows(userCounts, subdivision, level + 1);
            }
        }

        /// <summary>
        /// Same row pattern as the other levels, filtered only by subdivision id. The heading count
        /// is the total for the subdivision, and nothing is nested below it.
        /// </summary>
        private void SubdivisionRows(List<WorkflowProgressReportItem> userCounts, Subdivision subdivision, int level)
        {
            int count = userCounts.Count(x => x.SubdivisionId == subdivision.Id);
            tblResponseCounts.Rows.Add(GetNewRow("level" + level.ToString() + " sectionHeading", subdivision.Name, count));

            List<WorkflowProgressReportItem> notStarted = userCounts.Where(x => x.SubdivisionId == subdivision.Id && x.Position == "Not Started").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "Not Started", notStarted.Count));
            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (WorkflowProgressReportItem notStartedItem in notStarted)
                {
                    tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 2).ToString(), notStartedItem, 1));
                }
            }

            List<WorkflowProgressReportItem> started = userCounts.Where(x => x.SubdivisionId == subdivision.Id && x.Position == "Started").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "Started", started.Count));
            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (WorkflowProgressReportItem startedItem in started)
                {
                    tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 2).ToString(), startedItem, 1));
                }
            }

            List<WorkflowProgressReportItem> atDelegate = userCounts.Where(x => x.SubdivisionId == subdivision.Id && x.Position == "At Delegate").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "At Delegate", atDelegate.Count));

            // proxies on delegate worksteps across evals for this subdivision
            IEnumerable<IGrouping<string, WorkflowProgressReportItem>> byDelegates = atDelegate.GroupBy(x => x.StepUserDisplayName).OrderBy(x => x.Key);
            foreach (IGrouping<string, WorkflowProgressReportItem> delegateGroup in byDelegates)
            {
                tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 2).ToString(), delegateGroup.Key, delegateGroup.Count()));
                if (this.ddlShowUsers.SelectedValue == "Yes")
                {
                    foreach (WorkflowProgressReportItem atDelegateItem in delegateGroup.OrderBy(x => x.UserDisplayName))
                    {
                        tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 3).ToString(), atDelegateItem, 1));
                    }
                }
            }

            List<WorkflowProgressReportItem> atDivisionChief = userCounts.Where(x => x.SubdivisionId == subdivision.Id && x.Position == "At Division Chief").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "At Division Chief", atDivisionChief.Count));
            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (WorkflowProgressReportItem atDivisionChiefItem in atDivisionChief)
                {
                    tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 2).ToString(), atDivisionChiefItem, 1));
                }
            }

            List<WorkflowProgressReportItem> atDeptChair = userCounts.Where(x => x.SubdivisionId == subdivision.Id && x.Position == "At Department Chair").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "At Department Chair", atDeptChair.Count));
            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (WorkflowProgressReportItem atDeptChairItem in atDeptChair)
                {
                    tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 2).ToString(), atDeptChairItem, 1));
                }
            }

            List<WorkflowProgressReportItem> completed = userCounts.Where(x => x.SubdivisionId == subdivision.Id && x.Position == "Completed").ToList<WorkflowProgressReportItem>();
            tblResponseCounts.Rows.Add(GetNewRow("level" + (level + 1).ToString(), "Completed", completed.Count));
            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (WorkflowProgressReportItem completedItem in completed)
                {
                    tblResponseCounts.Rows.Add(GetNewUserRow("level" + (level + 2).ToString(), completedItem, 1));
                }
            }
        }

        /// <summary>
        /// Builds a two-cell row: a label and a count styled with the "count" class. The label is
        /// HTML-encoded because TableCell.Text is written to the output as markup without encoding.
        /// </summary>
        private TableRow GetNewRow(string cssClass, string name, int count)
        {
            TableRow row = new TableRow();
            row.CssClass = cssClass;
            TableCell nameCell = new TableCell();
            nameCell.Text = Server.HtmlEncode(name);
            row.Cells.Add(nameCell);
            TableCell countCell = new TableCell();
            countCell.CssClass = "count";
            countCell.Text = count.ToString();
            row.Cells.Add(countCell);
            return row;
        }

        /// <summary>
        /// Builds a row for one person. Every caller passes 1 as the count. With a primary delegate
        /// set, the label reads "Name - ReviewType (Delegate)". A secondary response with a
        /// secondary delegate uses that delegate's name in the same form. Otherwise the label is
        /// "Name, EmployeeNumber - ReviewType".
        /// </summary>
        private TableRow GetNewUserRow(string cssClass, WorkflowProgressReportItem item, int count)
        {
            TableRow row = new TableRow();
            row.CssClass = cssClass;
            TableCell nameCell = new TableCell();
            if (item.ResponseType == "Primary" && item.PrimaryDelegateId != null)
                nameCell.Text = Server.HtmlEncode(item.UserDisplayName + " - " + item.ReviewType + " (" + item.PrimaryDelegateDisplayName + ")");
            else if (item.ResponseType == "Secondary" && item.SecondaryDelegateId != null) // fallback to secondary responses if there is a delegate
                nameCell.Text = Server.HtmlEncode(item.UserDisplayName + " - " + item.ReviewType + " (" + item.SecondaryDelegateDisplayName + ")");
            else
                nameCell.Text = Server.HtmlEncode(item.UserDisplayName + ", " + item.EmployeeNumber + " - " + item.ReviewType);
            // The name cell is appended first, so it sits in the same column as the unit and
            // position labels from GetNewRow.
            row.Cells.Add(nameCell);
            TableCell countCell = new TableCell();
            countCell.CssClass = "count";
            countCell.Text = count.ToString();
            row.Cells.Add(countCell);
            return row;
        }

        #endregion

        #region population empries

        /// <summary>
        /// Called only on the first request. On postbacks the selected year is read from the form
        /// instead of being re-added. The years offered come from the administration plugin for the
        /// current user, and the items flagged IsDefault start out selected.
        /// </summary>
        private void PopulateYearList()
        {
            IAdministrationPlugin administrationPlugin = PluginLoader.GetAdministrationPlugin();
            List<LookupListItem<int>> yearFilterValues = administrationPlugin.GetReportYearFilterValues(currentUser);
            foreach (LookupListItem<int> yearFilterValue in yearFilterValues)
            {
                ListItem newItem = new ListItem(yearFilterValue.Text, yearFilterValue.Value.ToString());
                newItem.Selected = yearFilterValue.IsDefault;
                this.ddlYear.Items.Add(newItem);
            }
        }

        /// <summary>
        /// Rebuilds the department list from scratch. A System Administrator gets "Any" (an empty
        /// value) plus every department. Other users see only departments named in at least one of
        /// their assignments, with no "Any".
        /// </summary>
        private void PopulateDepartmentList(List<Department> departments, List<AdministratorAssignment> assignments)
        {
            ddlDepartment.Items.Clear();
            if (currentUser.UserType == "System Administrator")
            {
                ddlDepartment.Items.Add(new ListItem("Any", string.Empty));
            }

            foreach (Department department in departments) // start with the ddl assignments
            {
                if (currentUser.UserType == "System Administrator" || assignments.Count(x => x.Department.Id == department.Id) > 0)
                    ddlDepartment.Items.Add(new ListItem(department.Name, department.Id.ToString()));
            }

            // figure out which department was selected
            if (selectedDepartmentId != null && ddlDepartment.Items.FindByValue(selectedDepartmentId.ToString()) != null)
            {
                ddlDepartment.SelectedValue = selectedDepartmentId.Value.ToString();
            }
            else // use the first dept if there is no postback vale or if the incoming postback value is not in the ddl
            {
                // With nothing valid requested, the list's own selection is used, which is its
                // first item: "Any" for a System Administrator, or the first assigned department
                // for others.
                selectedDepartmentId = ddlDepartment.SelectedValue.ToNullableInt();
            }
        }

        /// <summary>
        /// The full list with "Any" is offered to a System Administrator, or to a user whose
        /// assignment covers the selected department as a whole (Division is null). Other users see
        /// only the divisions they are assigned to, with no "Any".
        /// </summary>
        private void PopulateDivisionList(List<Division> divisions, List<AdministratorAssignment> assignments)
        {
            ddlDivision.Items.Clear();
            if (currentUser.UserType == "System Administrator" ||
                assignments.Count(x => x.Department.Id == this.selectedDepartmentId && x.Division == null) > 0)
            {
                ddlDivision.Items.Add(new ListItem("Any", string.Empty));
                foreach (Division division in divisions)
                {
                    ddlDivision.Items.Add(new ListItem(division.Name, division.Id.ToString()));
                }
            }
            else
            {
                foreach (Division division in divisions) // start with the ddl assignments
                {
                    if (assignments.Count(x => x.Division != null && x.Division.Id == division.Id) > 0)
                    {
                        ddlDivision.Items.Add(new ListItem(division.Name, division.Id.ToString()));
                    }
                }
            }

            // figure out which division was selected
            if (selectedDivisionId != null && ddlDivision.Items.FindByValue(selectedDivisionId.ToString()) != null)
            {
                ddlDivision.SelectedValue = selectedDivisionId.Value.ToString();
            }
            else // use the first div if there is no postback vale or if the incoming postback value is not in the ddl
            {
                // The same fallback as for departments applies. If the user is assigned to no
                // division here, the list is empty and the selected value is an empty string.
                selectedDivisionId = ddlDivision.SelectedValue.ToNullableInt();
            }
        }

        /// <summary>
        /// Full access is granted to a System Administrator, to a user with a whole-department
        /// assignment, or to a user with a whole-division assignment (Subdivision null) for the
        /// selected division. Everyone else sees only the subdivisions they are assigned to.
        /// </summary>
        private void PopulateSubdivisionList(List<Subdivision> subdivisions, List<AdministratorAssignment> assignments)
        {
            ddlSubdivision.Items.Clear();
            if (currentUser.UserType == "System Administrator" ||
                assignments.Count(x => x.Department.Id == this.selectedDepartmentId && x.Division == null) > 0 ||
                assignments.Count(x => x.Division != null && x.Division.Id == this.selectedDivisionId && x.Subdivision == null) > 0)
            {
                // "Any" is added only when the division has subdivisions, so a division without
                // any leaves the list empty.
                if (subdivisions.Count > 0) ddlSubdivision.Items.Add(new ListItem("Any", string.Empty));
                foreach (Subdivision subdivision in subdivisions)
                {
                    ddlSubdivision.Items.Add(new ListItem(subdivision.Name, subdivision.Id.ToString()));
                }
            }
            else
            {
                foreach (Subdivision subdivision in subdivisions) // start with the ddl assignments
                {
                    if (assignments.Count(x => x.Subdivision != null && x.Subdivision.Id == subdivision.Id) > 0)
                    {
                        ddlSubdivision.Items.Add(new ListItem(subdivision.Name, subdivision.Id.ToString()));
                    }
                }
            }

            // figure out which subdivision was selected
            if (selectedSubdivisionId != null && ddlSubdivision.Items.FindByValue(selectedSubdivisionId.ToString()) != null)
            {
                ddlSubdivision.SelectedValue = selectedSubdivisionId.Value.ToString();
            }
            else // use the first subdiv if there is no postback vale or if the incoming postback value is not in the ddl
            {
                // The same fallback as the other lists: the first item's value, or an empty string
                // when the list is empty.
                selectedSubdivisionId = ddlSubdivision.SelectedValue.ToNullableInt();
            }
        }
        #endregion
    }
}
