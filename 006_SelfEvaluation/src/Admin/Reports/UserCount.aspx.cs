/*
 * Builds an administrator report of user counts for a department, division and subdivision
 * hierarchy, with an option to list each user's name. The user is checked in OnPreInit, the three
 * selected ids are read in OnInit, and the cascading drop-down lists are rebuilt in OnLoad. Each
 * Populate method narrows its list to what the user may see and can overwrite the stored
 * selection. The Run click handler, which ASP.NET raises after OnLoad, therefore sees the
 * corrected ids. It fetches the report items from the administration plugin and hands them to the
 * recursive row builders that fill tblUserCounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;

namespace SelfEvaluation.Admin.Reports
{
    public partial class UserCount : Page
    {
        /// <summary>
        /// Set in OnPreInit and read by every later stage, including the per-user list filtering.
        /// </summary>
        User currentUser = null;

        /// <summary>
        /// The three selections are shared by the lifecycle methods: OnInit fills them from the
        /// request, the Populate methods may replace them, and btnRun_Click uses the results.
        /// </summary>
        int? selectedDepartmentId = null;
        int? selectedDivisionId = null;
        int? selectedSubdivisionId = null;

        /// <summary>
        /// Runs before controls are initialised, so unauthorised requests leave before any form
        /// data or repositories are touched.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            currentUser = UserSession.Current.LoginUser;

            if (currentUser == null)
            {
                // Response.Redirect(string) ends the response by default, so execution does not
                // reach the UserType check when no user is logged in.
                Response.Redirect(string.Format("~/Login.aspx?redirect={0}",
                  Request.Url.PathAndQuery));
            }

            // Only the two administrator user types may stay; every other logged-in user goes back
            // to the admin home page.
            if (currentUser.UserType != "System Administrator" &&
              currentUser.UserType != "Faculty Administrator")
            {
                Response.Redirect("~/Admin/Home.aspx");
            }
        }

        /// <summary>
        /// A value posted from the drop-down takes precedence, and the query string is used only
        /// when the form gives none, so a link can preselect a branch that later postbacks
        /// override.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            selectedDepartmentId = Request.Form[ddlDepartment.UniqueID].ToNullableInt();

            if (selectedDepartmentId == null)
            {
                selectedDepartmentId = Request.QueryString["departmentId"].ToNullableInt();
            }

            // Division and subdivision use the NameValueCollection overload of ToNullableInt,
            // while department converts the raw string, but each follows the same form-then-query
            // order.
            selectedDivisionId = Request.Form.ToNullableInt(ddlDivision.UniqueID);

            if (selectedDivisionId == null)
            {
                selectedDivisionId = Request.QueryString.ToNullableInt("divisionId");
            }

            selectedSubdivisionId = Request.Form.ToNullableInt(ddlSubdivision.UniqueID);

            if (selectedSubdivisionId == null)
            {
                selectedSubdivisionId = Request.QueryString.ToNullableInt("subdivisionId");
            }
        }

        /// <summary>
        /// Rebuilds all three lists on every request so each reflects the current parent selection;
        /// a child list is filled only when its parent has a selected id.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            DepartmentRepository departmentRepository = new DepartmentRepository();
            List<Department> departments = departmentRepository.GetAll();
            AdministratorAssignmentRepository administratorAssignmentRepository = new AdministratorAssignmentRepository();
            List<AdministratorAssignment> administratorAssignments = administratorAssignmentRepository.GetForUser(currentUser.Id);

            // Must run first, since it may rewrite selectedDepartmentId, which the branch below
            // depends on.
            PopulateDepartmentList(departments, administratorAssignments);
            if (selectedDepartmentId != null)
            {
                Department department = departments.FirstOrDefault(x => x.Id == selectedDepartmentId.Value);
                PopulateDivisionList(department.Divisions.ToList(), administratorAssignments);

                if (selectedDivisionId != null)
                {
                    Division division = department.Divisions.FirstOrDefault(x => x.Id == selectedDivisionId.Value);
                    PopulateSubdivisionList(division.Subdivisions.ToList(), administratorAssignments);
                }
                else
                {
                    // With no division chosen, subdivisions are cleared so stale entries from an
                    // earlier selection do not remain.
                    ddlSubdivision.Items.Clear();
                }
            }
            else
            {
                // Without a department, neither child list has a parent to draw from.
                ddlDivision.Items.Clear();
                ddlSubdivision.Items.Clear();
            }
        }

        /// <summary>
        /// Renders the report from the ids as OnLoad left them, not as they were posted.
        /// </summary>
        protected void btnRun_Click(object sender, EventArgs e)
        {
            // Both options are compared with the literal "Yes"; any other value counts as no.
            bool excludeSecondaryMembers = (ddlExcludeSecondary.SelectedValue == "Yes");
            var reviewType = ddlReviewType.SelectedValue;
            DepartmentRepository departmentRepository = new DepartmentRepository();
            List<Department> departments = departmentRepository.GetAll();
            // The plugin decides which users are returned for the current user and selection; this
            // page only groups and counts them.
            IAdministrationPlugin adminPlugin = PluginLoader.GetAdministrationPlugin();
            List<UserCountReportItem> userCounts = adminPlugin.GetUserCountReportItems(
              this.currentUser, this.selectedDepartmentId, this.selectedDivisionId, 
              null, excludeSecondaryMembers, reviewType);

            // The deepest selected level becomes the report root, and each root starts at level 1
            // so CSS indentation begins at the top.
            if (selectedSubdivisionId != null && selectedDivisionId != null)
            {
                Department department = departments.FirstOrDefault(x => x.Id == selectedDepartmentId);
                Division division = department.Divisions.FirstOrDefault(x => x.Id == selectedDivisionId);
                Subdivision subdivision = division.Subdivisions.FirstOrDefault(x => x.Id == selectedSubdivisionId);
                this.SubdivisionRows(
                  userCounts, subdivision, 1);
            }
            else if (selectedDivisionId != null)
            {
                Department department = departments.FirstOrDefault(x => x.Id == selectedDepartmentId);
                Division division = department.Divisions.FirstOrDefault(x => x.Id == selectedDivisionId);
                this.DivisionRows(
                  userCounts, division, 1);
            }
            else if (selectedDepartmentId != null)
            {
                Department department = departments.FirstOrDefault(x => x.Id == selectedDepartmentId);
                this.DepartmentRows(
                  userCounts, department, 1);               
            }
            else
            {
                // With no department selected, every department is rendered in repository order,
                // each with its full subtree.
                foreach (Department department in departments)
                {
                    this.DepartmentRows(
                      userCounts, department, 1);
                }
            }
        }

        /// <summary>
        /// Writes a heading row, a chair count row, optionally the chair names, then recurses into
        /// each division one level deeper. For example, at level 1 the heading gets "level1
        /// sectionHeading", the chair row gets "level2", names get "level3", and division headings
        /// get "level2 sectionHeading".
        /// </summary>
        private void DepartmentRows(
          List<UserCountReportItem> userCounts, Department department, int level)
        {
            // Only items with no division count as department chairs, so someone tied to a
            // division is not listed here.
            var departmentChairs = userCounts.Where(x => x.DepartmentId == department.Id &&
              x.DivisionId == null && x.UserType == "Department Chair").ToList();
            // The heading total counts every item in the department, including those in divisions
            // and subdivisions, so it can exceed the chair count shown under it.
            var departmentUserCount = userCounts.Count(x => x.DepartmentId == department.Id);
            this.tblUserCounts.Rows.Add(
              this.GetNewRow("level" + level + " sectionHeading", department.Name, departmentUserCount));
            this.tblUserCounts.Rows.Add(
              this.GetNewRow("level" + (level + 1), "Department Chair", departmentChairs.Count));

            // Each named user becomes its own row with a count of 1, two levels below the section
            // heading.
            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (var departmentChair in departmentChairs)
                {
                    this.tblUserCounts.Rows.Add(
                      this.GetNewRow("level" + (level + 2), departmentChair.UserDisplayName, 1));
                }
            }

            // Recursion passes level + 1, so division headings line up with this department's
            // category rows.
            foreach (Division division in department.Divisions)
            {
                this.DivisionRows(userCounts, division, (level + 1));
            }
        }

        /// <summary>
        /// Mirrors DepartmentRows with two categories, chiefs and faculty, attached directly to the
        /// division, then recurses into subdivisions.
        /// </summary>
        private void DivisionRows(
          List<UserCountReportItem> userCounts, Division division, int level)
        {
            // Requiring a null SubdivisionId keeps subdivision staff out of the division's own
            // chief and faculty rows; they appear under their subdivision instead.
            var divisionChiefs = userCounts.Where(x => x.DivisionId == division.Id &&
              x.SubdivisionId == null && x.UserType == "Division Chief").ToList();
            var divisionFaculty = userCounts.Where(x => x.DivisionId == division.Id &&
              x.SubdivisionId == null && x.UserType == "Faculty").ToList();
            // The heading total includes subdivision members, so it is not the sum of the two
            // category rows shown below it.
            var divisionUserCount = userCounts.Count(x => x.DivisionId == division.Id);
            this.tblUserCounts.Rows.Add(
              this.GetNewRow("level" + level + " sectionHeading", division.Name, divisionUserCount));
            this.tblUserCounts.Rows.Add(
              this.GetNewRow("level" + (level + 1), "Division Chief", divisionChiefs.Count));

            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (var divisionChief in divisionChiefs)
                {
                    this.tblUserCounts.Rows.Add(
                      this.GetNewRow("level" + (level + 2), divisionChief.UserDisplayName, 1));
                }
            }

            // The faculty count row comes after any chief names, keeping each category's names
            // directly under its own count.
            this.tblUserCounts.Rows.Add(
              this.GetNewRow("level" + (level + 1), "Faculty", divisionFaculty.Count));

            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (var faculty in divisionFaculty)
                {
                    this.tblUserCounts.Rows.Add(
                      this.GetNewRow("level" + (level + 2), faculty.UserDisplayName, 1));
                }
            }

            // Subdivisions are the leaves of the hierarchy; SubdivisionRows does not recurse
            // further.
            foreach (Subdivision subdivision in division.Subdivisions)
            {
                this.SubdivisionRows(userCounts, subdivision, level + 1);
            }
        }

        /// <summary>
        /// Leaf builder with chief and faculty categories; with no deeper level, every item with
        /// this SubdivisionId counts in the heading total.
        /// </summary>
        private void SubdivisionRows(
          List<UserCountReportItem> userCounts, Subdivision subdivision, int level)
        {
            // No DivisionId test is needed here, since items are matched on the subdivision id
            // alone.
            var subdivisionChiefs = userCounts.Where(x => x.SubdivisionId == subdivision.Id &&
              x.UserType == "Subdivision Chief").ToList();
            var subdivisionFaculty = userCounts.Where(x => x.SubdivisionId == subdivision.Id &&
              x.UserType == "Faculty").ToList();
            // Items of any other user type still raise this total without appearing in either
            // category row.
            var subdivisionUserCount = userCounts.Count(x => x.SubdivisionId == subdivision.Id);

            this.tblUserCounts.Rows.Add(
              this.GetNewRow("level" + level + " sectionHeading", subdivision.Name, subdivisionUserCount));
            this.tblUserCounts.Rows.Add(
              this.GetNewRow("level" + (level + 1), "Subdivision Chief", subdivisionChiefs.Count));

            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (var subdivisionChief in subdivisionChiefs)
                {
                    this.tblUserCounts.Rows.Add(
                      this.GetNewRow("level" + (level + 2), subdivisionChief.UserDisplayName, 1));
                }
            }

            this.tblUserCounts.Rows.Add(
              this.GetNewRow("level" + (level + 1), "Faculty", subdivisionFaculty.Count));

            if (this.ddlShowUsers.SelectedValue == "Yes")
            {
                foreach (var faculty in subdivisionFaculty)
                {
                    this.tblUserCounts.Rows.Add(
                      this.GetNewRow("level" + (level + 2), faculty.UserDisplayName, 1));
                }
            }
        }

        /// <summary>
        /// Builds a two-cell row: the encoded name, then the count in a cell with the "count" class
        /// for styling.
        /// </summary>
        private TableRow GetNewRow(string cssClass, string name, int count)
        {
            var newRow = new TableRow();
            newRow.CssClass = cssClass;
            TableCell nameCell = new TableCell();
            // HTML-encoding keeps names containing markup characters from being rendered as HTML.
            nameCell.Text = HttpUtility.HtmlEncode(name);
            newRow.Cells.Add(nameCell);
            TableCell countCell = new TableCell();
            countCell.CssClass = "count";
            countCell.Text = count.ToString();
            newRow.Cells.Add(countCell);

            return newRow;
        }

        /// <summary>
        /// populatedepartment list
        /// </summary>
        private void PopulateDepartmentList(
          List<Department> departments, List<AdministratorAssignment> assignments)
        {
            // Clearing first matters because OnLoad calls this on every request, including
            // postbacks that already restored items.
            ddlDepartment.Items.Clear();
            // The "Any" entry, which stands for all departments, is offered only to System
            // Administrators.
            if (currentUser.UserType == "System Administrator")
            {
                ddlDepartment.Items.Add(new ListItem("Any", string.Empty));
            }

            foreach (Department department in departments)
            {
                // Other administrators see only departments named in at least one of their
                // assignments.
                if (currentUser.UserType == "System Administrator" ||
                  assignments.Count(x => x.Department.Id == department.Id) > 0)
                    ddlDepartment.Items.Add(
                      new ListItem(department.Name, department.Id.ToString()));
            }

            // A requested id is kept only if it appears among the items this user was offered.
            if (this.selectedDepartmentId != null && 
              ddlDepartment.Items.FindByValue(this.selectedDepartmentId.ToString()) != null)
            {
                ddlDepartment.SelectedValue = this.selectedDepartmentId.Value.ToString();
            }
            else
            {
                // Otherwise the selection falls back to the list's own current value, so an id the
                // user may not see cannot reach the report.
                this.selectedDepartmentId = ddlDepartment.SelectedValue.ToNullableInt();
            }
        }
        
        /// <summary>
        /// Full access to the department's divisions is granted to System Administrators and to
        /// users with a department-wide assignment, meaning one for this department whose Division
        /// is null.
        /// </summary>
        private void PopulateDivisionList(
          List<Division> divisions, List<AdministratorAssignment> assignments)
        {    
            ddlDivision.Items.Clear();
            // Uses selectedDepartmentId as PopulateDepartmentList left it, so that method must run
            // first.
            if (currentUser.UserType == "System Administrator" ||
              assignments.Count(x => x.Department.Id == selectedDepartmentId &&
              x.Division == null) > 0)
            {
                ddlDivision.Items.Add(new ListItem("Any", string.Empty));
                foreach (Division division in divisions)
                {
                    ddlDivision.Items.Add(
                      new ListItem(division.Name, division.Id.ToString()));
                }
            }
            else
            {
                // Without department-wide access, only divisions named directly in an assignment
                // are listed, and no "Any" entry is added.
                foreach (Division division in divisions)
                {
                    if (assignments.Count(x => x.Division != null && x.Division.Id == division.Id) > 0)
                    {
                        ddlDivision.Items.Add(
                          new ListItem(division.Name, division.Id.ToString()));
                    }
                }
            }
            
            // Same keep-or-fall-back rule as the department list, applied to the division id.
            if (this.selectedDivisionId != null && 
              ddlDivision.Items.FindByValue(this.selectedDivisionId.ToString()) != null)
            {
                ddlDivision.SelectedValue = this.selectedDivisionId.Value.ToString();
            }
            else
            {
                this.selectedDivisionId = ddlDivision.SelectedValue.ToNullableInt();
            }
        }

        /// <summary>
        /// Lists the subdivisions of the selected division, narrowed by the user's assignments in
        /// the same way as the division list.
        /// </summary>
        private void PopulateSubdivisionList(
          List<Subdivision> subdivisions, List<AdministratorAssignment> assignments)
        {
            ddlSubdivision.Items.Clear();
            // Through De Morgan, this holds for a System Administrator, for a department-wide
            // assignment on the selected department, or for a division-wide assignment, meaning
            // one on the selected division whose Subdivision is null.
            if (!(currentUser.UserType != "System Administrator" &&
              assignments.Count(x => x.Department.Id == selectedDepartmentId &&
              x.Division == null) <= 0) || 
              assignments.Count(x => x.Division != null && x.Division.Id == this.selectedDivisionId &&
              x.Subdivision == null) > 0)
            {
                // "Any" is added only when the division has subdivisions, so a division with none
                // leaves this list empty.
                if (subdivisions.Count > 0)
                    ddlSubdivision.Items.Add(new ListItem("Any", string.Empty));
                foreach (Subdivision subdivision in subdivisions)
                {
                    ddlSubdivision.Items.Add(
                      new ListItem(subdivision.Name, subdivision.Id.ToString()));
                }
            }
            else
            {
                foreach (Subdivision subdivision in subdivisions)
                {                    
                    // With only subdivision-level assignments, each subdivision is listed only
                    // when an assignment names it.
                    if (assignments.Count(x => x.Subdivision != null && x.Subdivision.Id == subdivision.Id) > 0)
                    {
                        ddlSubdivision.Items.Add(
                          new ListItem(subdivision.Name, subdivision.Id.ToString()));
                    }
                }
            }

            // Run last among the three methods, this can still reset selectedSubdivisionId before
            // btnRun_Click reads it.
            if (this.selectedSubdivisionId != null && 
              ddlSubdivision.Items.FindByValue(this.selectedSubdivisionId.ToString()) != null)
            {
                ddlSubdivision.SelectedValue = this.selectedSubdivisionId.Value.ToString();
            }
            else
            {
                this.selectedSubdivisionId = ddlSubdivision.SelectedValue.ToNullableInt();
            }
        }
    }
}
