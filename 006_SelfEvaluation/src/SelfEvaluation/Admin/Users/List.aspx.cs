/*
 * Admin page that lists users in a Telerik grid, filtered by department, division, subdivision and
 * a name text, with delete and impersonation available per row. The logged-in user is loaded in
 * OnPreInit, and OnInit reads the filter values from the raw post or the query string. OnLoad then
 * rebuilds the three cascading dropdowns, which may overwrite those values with what the lists can
 * actually select. The grid pulls its rows through NeedDataSource using the same private filter
 * fields. Which departments, divisions and subdivisions appear depends on the user's type and
 * administrator assignments, and faculty administrators lose add, import and delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using SelfEvaluation.Helpers;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;

namespace SelfEvaluation.Admin.Users
{
    public class List : System.Web.UI.Page
    {
        protected HyperLink hlReturnLink;
        protected Panel pnlFlash;
        protected DropDownList ddlDepartment;
        protected DropDownList ddlDivision;
        protected DropDownList ddlSubdivision;
        protected TextBox tbNameFilter;
        protected Button btnFilter;
        protected HyperLink hlAdd;
        protected HyperLink hlExport;
        protected HyperLink hlImport;
        protected RadScriptManager RadScriptManager1;
        protected RadGrid rgUsers;
        protected HiddenField hfUserId;
        protected Button btnDeleteUser;
        protected HiddenField hfDepartmentFilter;
        protected HiddenField hfDivisionFilter;
        protected HiddenField hfSubdivisionFilter;
        protected HiddenField hfNameFilter;
        protected HiddenField hfSortExpression;
        protected HiddenField hfSortDirection;
        protected HiddenField hfPageIndex;

        /// <summary>
        /// Logged-in user, set in OnPreInit; every later role check and assignment lookup reads its
        /// UserType or Id.
        /// </summary>
        private User currentUser = null;
        /// <summary>
        /// Current filter selections. They start from the request, and the Populate*List methods
        /// replace any value the rebuilt dropdown cannot select, so after OnLoad they hold what the
        /// user list is filtered by.
        /// </summary>
        private int? selectedDepartmentId = null;
        private int? selectedDivisionId = null;
        private int? selectedSubdivisionId = null;
        private string nameFilter = string.Empty;

        /// <summary>
        /// Runs before the other handlers here, so a request without a logged-in user is sent to
        /// the login page with the current path and query as the redirect target.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            currentUser = UserSession.Current.LoginUser;
            if (currentUser == null)
            {
                Response.Redirect(string.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
            }
        }

        /// <summary>
        /// On a postback, filters are read from Request.Form by each dropdown's UniqueID because
        /// posted values are not yet loaded into the controls during Init. A first visit uses the
        /// query string instead, which lets a link preselect filters.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            if (this.Page.IsPostBack)
            {
                selectedDepartmentId = Request.Form[ddlDepartment.UniqueID].ToNullableInt();
                selectedDivisionId = Request.Form[ddlDivision.UniqueID].ToNullableInt();
                selectedSubdivisionId = Request.Form[ddlSubdivision.UniqueID].ToNullableInt();
                nameFilter = Request.Form[tbNameFilter.UniqueID];
            }
            else
            {
                selectedDepartmentId = Request.QueryString["departmentId"].ToNullableInt();
                selectedDivisionId = Request.QueryString["divisionId"].ToNullableInt();
                selectedSubdivisionId = Request.QueryString["subdivisionId"].ToNullableInt();
                nameFilter = Request.QueryString["nameFilter"];
            }
        }

        /// <summary>
        /// On a first visit, links are hidden by role and the list is filled once. On every
        /// request, postbacks included, the dropdowns are then rebuilt from repository data so
        /// their items match the user's assignments before postback event handlers run.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (!this.Page.IsPostBack)
            {
                if (currentUser.UserType == "Faculty Administrator")
                {
                    hlAdd.Visible = false;
                    hlImport.Visible = false;
                }

                RefreshUserList();
            }

            DepartmentRepository departmentRepository = new DepartmentRepository();
            List<Department> departments = departmentRepository.GetAll();
            AdministratorAssignmentRepository aaRepository = new AdministratorAssignmentRepository();
            List<AdministratorAssignment> assignments = aaRepository.GetForUser(currentUser.Id);

            PopulateDepartmentList(departments, assignments);
            // Each level is filled only when its parent has a selection; otherwise the lower lists
            // are emptied. PopulateDepartmentList may have just reset selectedDepartmentId, so
            // this check sees the narrowed value.
            if (selectedDepartmentId.HasValue)
            {
                Department selectedDepartment = departments.FirstOrDefault(x => x.Id == selectedDepartmentId.Value);
                PopulateDivisionList(selectedDepartment.Divisions.ToList(), assignments);
                if (selectedDivisionId.HasValue)
                {
                    Division selectedDivision = selectedDepartment.Divisions.FirstOrDefault(x => x.Id == selectedDivisionId.Value);
                    PopulateSubdivisionList(selectedDivision.Subdivisions.ToList(), assignments);
                }
                else
                {
                    ddlSubdivision.Items.Clear();
                }
            }
            else
            {
                ddlDivision.Items.Clear();
                ddlSubdivision.Items.Clear();
            }

        }

        /// <summary>
        /// Copies the final dropdown and textbox values into hidden fields so they go out with the
        /// rendered page.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            hfDepartmentFilter.Value = ddlDepartment.SelectedValue;
            hfDivisionFilter.Value = ddlDivision.SelectedValue;
            hfSubdivisionFilter.Value = ddlSubdivision.SelectedValue;
            hfNameFilter.Value = tbNameFilter.Text;

            base.OnPreRender(e);
        }

        /// <summary>
        /// Telerik calls this whenever the grid needs rows, such as on paging, sorting or Rebind;
        /// it reuses the filter fields as they stand after OnLoad.
        /// </summary>
        protected void rgUsers_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            PopulateUserList(selectedDepartmentId, selectedDivisionId, selectedSubdivisionId, nameFilter);
        }

        protected void rgUsers_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                User user = (User)e.Item.DataItem;
                // Exposes the row's user id as an HTML attribute for client-side use.
                e.Item.Attributes.Add("data-id", user.Id.ToString());

                LinkButton lbImpersonate = (LinkButton)e.Item.FindControl("lbImpersonate");
                // The impersonation link is kept, with the row's login as its argument, only when
                // the logged-in login equals this one fixed value; for everyone else it is hidden.
                if (UserSession.Current.LoginUser.Login == "usr0001")
                {
                    lbImpersonate.CommandArgument = user.Login;
                }
                else
                {
                    lbImpersonate.Visible = false;
                }

                // Faculty administrators cannot delete, matching the early return in
                // btnDeleteUser_Click.
                if (currentUser.UserType == "Faculty Administrator")
                {
                    HyperLink hlDelete = e.Item.FindControl("hlDelete") as HyperLink;
                    hlDelete.Visible = false;
                }
            }
            else if (e.Item is GridPagerItem)
            {
                // The pager's page-size box is rebuilt with 25, 50 and 100, each tagged with the
                // master table view's client id. The entry matching the current PageSize is then
                // selected, and that lookup needs the page size to be one of these three.
                RadComboBox pageSizeComboBox = (RadComboBox)e.Item.FindControl("PageSizeComboBox");
                pageSizeComboBox.Items.Clear();

                pageSizeComboBox.Items.Add(new RadComboBoxItem("25"));
                pageSizeComboBox.FindItemByText("25").Attributes.Add("ownerTableViewId", rgUsers.MasterTableView.ClientID);

                pageSizeComboBox.Items.Add(new RadComboBoxItem("50"));
                pageSizeComboBox.FindItemByText("50").Attributes.Add("ownerTableViewId", rgUsers.MasterTableView.ClientID);

                pageSizeComboBox.Items.Add(new RadComboBoxItem("100"));
                pageSizeComboBox.FindItemByText("100").Attributes.Add("ownerTableViewId", rgUsers.MasterTableView.ClientID);

                pageSizeComboBox.FindItemByText(e.Item.OwnerTableView.PageSize.ToString()).Selected = true;
            }
        }

        /// <summary>
        /// Filter values were already read from the post in OnInit and applied in OnLoad, so this
        /// only refreshes the list and export link and forces the grid to rebind.
        /// </summary>
        protected void btnFilter_Click(object sender, EventArgs e)
        {
            RefreshUserList();
            rgUsers.Rebind();
        }

        /// <summary>
        /// Stores the clicked row's login under the session key UserLogin and sends the browser to
        /// the login page.
        /// </summary>
        protected void lbImpersonate_Click(object sender, EventArgs e)
        {
            LinkButton lbImpersonate = (LinkButton)sender;
            string login = lbImpersonate.CommandArgument;
            Session["UserLogin"] = login;

            Response.Redirect("~/Login.aspx");
        }

        /// <summary>
        /// Deletes the user whose id was posted in hfUserId, but only when no blocking check
        /// applies. The checks run in order, and the first match flashes its single message while
        /// later checks are skipped; a delegate who also has comments, for example, gets only the
        /// delegate message.
        /// </summary>
        protected void btnDeleteUser_Click(object sender, EventArgs e)
        {
            if (currentUser.UserType == "Faculty Administrator") return;
            UserRepository userRepository = new UserRepository();
            User user = userRepository.GetById(hfUserId.Value.ToNullableInt().Value);
            List<string> errors = new List<string>();

            if (UserIsDelegate(user.Id))
            {
                errors.Add("The user you are trying to delete is configured as the delegate to one or more users. Reassign all of the subordinate users to different delegates before deleting this user.");
                this.FlashErrors(pnlFlash, errors);
            }
            else if (UserHasActiveResponses(user.Id))
            {
                errors.Add("The user you are trying to delete has already filled out one or more evaluations. To maintain data integrity this user cannot be deleted. Set the inactive date for the user to indicate that they no longer participate in the evaluation process.");
                this.FlashErrors(pnlFlash, errors);
            }
            else if (UserHasTakenActionOnResponse(user.Id))
            {
                errors.Add("The user you are trying to delete has participated in the evaluation process. To maintain data integrity this user cannot be deleted. Set the inactive date for the user to indicate that they no longer participate in the evaluation process.");
                this.FlashErrors(pnlFlash, errors);
            }
            else if (UserHasAssessments(user.Id))
            {
                errors.Add("The user you are trying to delete has already assessed one or more evaluations. To maintain data integrity this user cannot be deleted. Set the inactive date for the user to indicate that they no longer participate in the evaluation process.");
                this.FlashErrors(pnlFlash, errors);
            }
            else if (UserHasComments(user.Id))
            {
                errors.Add("The user you are trying to delete has already commented on evaluations. To maintain data integrity this user cannot be deleted. Set the inactive date for the user to indicate that they no longer participate in the evaluation process.");
                this.FlashErrors(pnlFlash, errors);
            }
            else
            {
                // Passing every check means any responses left are "Not Started" ones, which
                // DeleteUser removes together with the user.
                DeleteUser(user);
            }

            // Runs whether or not the delete happened, so the grid always reflects current data.
            RefreshUserList();
            rgUsers.Rebind();
        }

        /// <summary>
        /// Rebuilds the cascading dropdowns, sets the grid's data source and rebuilds the export
        /// link from the current filters. It repeats the dropdown logic of OnLoad, so the selected*
        /// fields may be narrowed here too.
        /// </summary>
        private void RefreshUserList()
        {
            DepartmentRepository departmentRepository = new DepartmentRepository();
            List<Department> departments = departmentRepository.GetAll();
            AdministratorAssignmentRepository aaRepository = new AdministratorAssignmentRepository();
            List<AdministratorAssignment> assignments = aaRepository.GetForUser(currentUser.Id);
            PopulateDepartmentList(departments, assignments);

            if (selectedDepartmentId.HasValue)
            {
                Department selectedDepartment = departments.FirstOrDefault(x => x.Id == selectedDepartmentId.Value);
                PopulateDivisionList(selectedDepartment.Divisions.ToList(), assignments);
                if (selectedDivisionId.HasValue)
                {
                    Division selectedDivision = selectedDepartment.Divisions.FirstOrDefault(x => x.Id == selectedDivisionId.Value);
                    PopulateSubdivisionList(selectedDivision.Subdivisions.ToList(), assignments);
                }
                else
                {
                    ddlSubdivision.Items.Clear();
                }
            }
            else
            {
                ddlDivision.Items.Clear();
                ddlSubdivision.Items.Clear();
            }

            PopulateUserList(selectedDepartmentId, selectedDivisionId, selectedSubdivisionId, nameFilter);

            // The export link carries only the most specific id that is set, plus the name text.
            // For example, department 2, division 5, no subdivision and the name abc give
            // Export.aspx?divisionId=5&nameFilter=abc.
            List<string> additionalParameters = new List<string>();
            if (selectedSubdivisionId.HasValue) additionalParameters.Add("subdivisionId=" + selectedSubdivisionId);
            else if (selectedDivisionId.HasValue) additionalParameters.Add("divisionId=" + selectedDivisionId);
            else if (selectedDepartmentId.HasValue) additionalParameters.Add("departmentId=" + selectedDepartmentId);

            if (nameFilter.IsNotNullOrEmpty()) additionalParameters.Add("nameFilter=" + nameFilter);

            if (additionalParameters.Count > 0) hlExport.NavigateUrl = "~/Admin/Users/Export.aspx?" + string.Join("&", additionalParameters.ToArray());
            else hlExport.NavigateUrl = "~/Admin/Users/Export.aspx";

            hlImport.NavigateUrl = "~/Admin/Users/Import.aspx";
        }

        /// <summary>
        /// Takes the workflow steps the repository returns for this user and returns true as soon
        /// as one belongs to a different workflow user, meaning this user appears in someone else's
        /// step. Steps that are the user's own do not count.
        /// </summary>
        private bool UserIsDelegate(int userId)
        {
            WorkflowStepRepository workflowStepRepository = new WorkflowStepRepository();
            List<WorkflowStep> workflowSteps = workflowStepRepository.GetWorkflowStepsInvolvingUser(userId);
            foreach (WorkflowStep ws in workflowSteps)
            {
                if (ws.WorkflowUser.Id != userId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True if any of the user's responses has a Status other than "Not Started"; an empty list
        /// gives false.
        /// </summary>
        private bool UserHasActiveResponses(int userId)
        {
            ResponseRepository responseRepository = new ResponseRepository();
            List<Response> responses = responseRepository.GetResponsesForUser(userId);
            foreach (Response r in responses)
            {
                if (r.Status != "Not Started")
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True when the repository returns at least one assessment made by the user.
        /// </summary>
        private bool UserHasAssessments(int userId)
        {
            AssessmentRepository assessmentRepository = new AssessmentRepository();
            List<Assessment> assessments = assessmentRepository.GetAssessmentsFromUser(userId);
            if (assessments.Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True when the repository returns at least one comment made by the user.
        /// </summary>
        private bool UserHasComments(int userId)
        {
            CommentRepository commentRepository = new CommentRepository();
            List<Comment> comments = commentRepository.CommentsFromUser(userId);
            if (comments.Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True when the repository returns at least one workflow action taken by the user.
        /// </summary>
        private bool UserHasTakenActionOnResponse(int userId)
        {
            WorkflowActionRepository workflowActionRepository = new WorkflowActionRepository();
            List<WorkflowAction> workflowActions = workflowActionRepository.WorkflowActionsFromUser(userId);
            if (workflowActions.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Responses are deleted before the user inside one unit of work, and Commit is the last
        /// step, so an exception in any delete skips the commit.
        /// </summary>
        private void DeleteUser(User user)
        {
            using (UnitOfWork uow = UnitOfWork.Start())
            {
                ResponseRepository responseRepository = new ResponseRepository();
                List<Response> responses = responseRepository.GetResponsesForUser(user.Id);
                foreach (Response r in responses)
                {
                    responseRepository.Delete(r);
                }

                UserRepository userRepository = new UserRepository();
                userRepository.Delete(user);

                uow.Commit();
            }
        }

        /// <summary>
        /// Only assigns DataSource; the binding itself happens through Rebind or the grid's own
        /// NeedDataSource cycle.
        /// </summary>
        private void PopulateUserList(int? selectedDepartmentId, int? selectedDivisionId, int? selectedSubdivisionId, string nameFilter)
        {
            UserRepository repository = new UserRepository();
            List<User> users = repository.GetAll(selectedDepartmentId, selectedDivisionId, selectedSubdivisionId, nameFilter);
            rgUsers.DataSource = users;
        }

        /// <summary>
        /// System administrators get an "Any" entry with an empty value and every department. Other
        /// users see only departments named in at least one of their assignments, in the
        /// repository's order.
        /// </summary>
        private void PopulateDepartmentList(List<Department> departments, List<AdministratorAssignment> assignments)
        {
            ddlDepartment.Items.Clear();
            if (currentUser.UserType == "System Administrator")
            {
                ddlDepartment.Items.Add(new ListItem("Any", string.Empty));
            }

            foreach (Department department in departments)
            {
                if (currentUser.UserType == "System Administrator" ||
                    assignments.Count(x => x.Department.Id == department.Id) > 0)
                    ddlDepartment.Items.Add(new ListItem(department.Name, department.Id.ToString()));
            }

            // A requested department the list cannot show is ignored, and the field is reset from
            // the list's default selection, its first item. A system administrator falls back to
            // "Any", while another user assigned to departments 3 and 7, listed in that order,
            // falls back to the entry for 3, which then also filters the user list.
            if (selectedDepartmentId.HasValue && ddlDepartment.Items.FindByValue(selectedDepartmentId.ToString()) != null)
            {
                ddlDepartment.SelectedValue = selectedDepartmentId.Value.ToString();
            }
            else
            {
                selectedDepartmentId = ddlDepartment.SelectedValue.ToNullableInt();
            }
        }

        /// <summary>
        /// A system administrator, or a user with a department-wide assignment (Division null) for
        /// the selected department, gets "Any" plus all divisions. Anyone else sees only divisions
        /// that one of their assignments names.
        /// </summary>
        private void PopulateDivisionList(List<Division> divisions, List<AdministratorAssignment> assignments)
        {
            ddlDivision.Items.Clear();
            if (currentUser.UserType == "System Administrator" ||
                assignments.Count(x => x.Department.Id == selectedDepartmentId && x.Division == null) > 0)
            {
                ddlDivision.Items.Add(new ListItem("Any", string.Empty));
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

            // Same fallback as for departments: without "Any", an unmatched or missing selection
            // becomes the first visible division.
            if (selectedDivisionId.HasValue && ddlDivision.Items.FindByValue(selectedDivisionId.ToString()) != null)
            {
                ddlDivision.SelectedValue = selectedDivisionId.Value.ToString();
            }
            else
            {
                selectedDivisionId = ddlDivision.SelectedValue.ToNullableInt();
            }
        }

        /// <summary>
        /// The full subdivision list is given to a system administrator, to a user with a
        /// department-wide assignment for the selected department, or to one with a division-wide
        /// assignment (Subdivision null) for the selected division. Anyone else sees only
        /// subdivisions named in an assignment.
        /// </summary>
        private void PopulateSubdivisionList(List<Subdivision> subdivisions, List<AdministratorAssignment> assignments)
        {
            ddlSubdivision.Items.Clear();
            if (currentUser.UserType == "System Administrator" ||
                assignments.Count(x => x.Department.Id == selectedDepartmentId && x.Division == null) > 0 ||
                assignments.Count(x => x.Division != null && x.Division.Id == selectedDivisionId && x.Subdivision == null) > 0)
            {
                // "Any" is added only when subdivisions exist, so a division without any leaves
                // the list empty and its SelectedValue empty.
                if (subdivisions.Count > 0) ddlSubdivision.Items.Add(new ListItem("Any", string.Empty));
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

            // Same fallback as the other levels: an unknown selection becomes the first visible
            // item.
            if (selectedSubdivisionId.HasValue && ddlSubdivision.Items.FindByValue(selectedSubdivisionId.ToString()) != null)
            {
                ddlSubdivision.SelectedValue = selectedSubdivisionId.Value.ToString();
            }
            else
            {
                selectedSubdivisionId = ddlSubdivision.SelectedValue.ToNullableInt();
            }
        }
    }
}
