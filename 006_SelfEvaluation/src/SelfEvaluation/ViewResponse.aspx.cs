/*
 * Shows one evaluation response to the logged-in user and lets them save comments, assessments and
 * a curriculum vitae, and move the response through its workflow. OnPreInit sends visitors without
 * a login user to the login page. OnInit loads the response named by the query string, requires
 * the View privilege, and builds the form-object views, CV controls, comment and assessment panels
 * and move drop-downs. OnLoad fills the header labels, the return link and the JSON hidden fields.
 * The save, move-next and move-previous handlers call SaveResponse before acting, then use the
 * workflow plugin and redirect by user type. The currentUser and response fields are set in the
 * two init steps and read by every later method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelfEvaluation.Controls;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Dto;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Forms.Partials;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;
using Telerik.Web.UI;

namespace SelfEvaluation
{
    public partial class ViewResponse : System.Web.UI.Page
    {
        /// <summary>
        /// Set from the session in OnPreInit and read by every later step; the privilege checks and
        /// workflow calls use its AliasOrSelf rather than the user itself.
        /// </summary>
        private User currentUser = null;
        /// <summary>
        /// Loaded in OnInit from the responseId query value and kept for the rest of the request,
        /// including postback event handlers.
        /// </summary>
        private Response response = null;

        /// <summary>
        /// Runs before OnInit, so later steps can assume currentUser is set.
        /// Response.Redirect(string) ends the request, so a missing login never reaches the
        /// response loading.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            this.currentUser = UserSession.Current.LoginUser;
            // The current path and query go into the redirect parameter so the login page can
            // bring the user back to this same response.
            if (this.currentUser == null)
                Response.Redirect(string.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
        }

        protected override void OnInit(EventArgs e)
        {
            // The id is read as a nullable int and then used through .Value, so the page expects
            // responseId in every request URL.
            int? responseId = FormValue.ToNullableInt(Request.QueryString, "responseId");
            var repo = new ResponseRepository();
            this.response = repo.GetById(responseId.Value);

            IPrivilegeManager privilegePlugin = PluginLoader.GetPrivilegeManagerPlugin();
            // The privileges are worked out for this user and this response, and then decide
            // nearly every control's visibility and the flags on the panels below.
            ResponsePrivileges userPrivileges = privilegePlugin.GetUserPrivilegesForResponse(this.currentUser.AliasOrSelf, this.response);
            if (!userPrivileges.Has(ResponsePrivilege.View))
                Response.Redirect("~/Error.aspx?errorKey=permissionError");

            var evalRepo = new EvaluationRepository();
            var evaluation = evalRepo.GetById(this.response.Evaluation.Id);
            // The title is built from the evaluation's year, which is why the evaluation is loaded
            // by the id the response points to.
            this.ltrPageTitle.Text = this.EvaluationTitle(evaluation.Year);

            // The placeholder is cleared and filled again on every request, postbacks included, so
            // the dynamic views exist before postback data is applied.
            phFormObjects.Controls.Clear();
            // The flag passed in is true only when the response belongs to the logged-in user
            // itself, compared by Id and not through AliasOrSelf.
            foreach (IFormObject formObject in evaluation.TrimmedFormObjects(this.response.User.Id == this.currentUser.Id))
            {
                System.Type formObjectType = FormObjectHelper.GetFormObjectTypeFromString(formObject.ObjectType);
                // The user control path comes from the object type with every "Object" removed:
                // for "TextBoxObject" it loads "~/Admin/Evaluations/Partials/TextBoxView.ascx". A
                // type without a matching .ascx file fails here.
                var control = (IFormObjectView)this.LoadControl("~/Admin/Evaluations/Partials/" + formObject.ObjectType.Replace("Object", "") + "View.ascx");
                control.Mode = FormObjectMode.View;
                control.SetFormObject(formObject);
                // Single-field objects get the first response value whose Object.Id matches, or
                // null if none does. Multiple-field objects get every match as a list, which may
                // be empty.
                if (formObject is ISingleFieldFormObject)
                    ((SingleFieldFormObjectViewBase)control).SubmittedValue = this.response.ResponseValues.FirstOrDefault(x => x.Object.Id == formObject.Id);
                else if (formObject is IMultipleFieldFormObject)
                    ((MultipleFieldFormObjectViewBase)control).SubmittedValues = this.response.ResponseValues.Where(x => x.Object.Id == formObject.Id).ToList();
                phFormObjects.Controls.Add((Control)control);
            }

            // The past-evaluations control is given both the response and its owner, not the
            // logged-in user.
            pastEvaluations.Response = this.response;
            pastEvaluations.User = this.response.User;

            // With no CV file name, a user who may manage the CV sees the top notice and keeps the
            // upload. Anyone else gets the read-only notice and no upload. In both cases the
            // download link is hidden.
            if (string.IsNullOrEmpty(this.response.CvFileName))
            {
                if (userPrivileges.Has(ResponsePrivilege.ManageCurriculumVitae))
                {
                    phNoCurriculumVitaeTop.Visible = true;
                }
                else
                {
                    phNoCurriculumVitaeNoManage.Visible = true;
                    phNoCurriculumVitaeTop.Visible = false;
                    fuCurriculumVitae.Visible = false;
                }

                hlCurriculumVitae.Visible = false;
            }
            else
            {
                // Once a CV exists both "no CV" notices are hidden, and only users with
                // ManageCurriculumVitae keep the upload control so they can replace the file.
                phNoCurriculumVitaeNoManage.Visible = false;
                phNoCurriculumVitaeTop.Visible = false;

                if (userPrivileges.Has(ResponsePrivilege.ManageCurriculumVitae))
                    fuCurriculumVitae.Visible = true;
                else
                    fuCurriculumVitae.Visible = false;

                var filePlugin = PluginLoader.GetFileStorePlugin();
                UploadedFileInfo fileInfo = filePlugin.GetCurriculumVitaeFileInfo(this.response);
                // The link target comes from the file-store plugin's info for this response, not
                // from CvFileName itself.
                hlCurriculumVitae.NavigateUrl = fileInfo.Url;
                hlCurriculumVitae.Visible = true;
            }

            // Writing and reading upward comments are separate privileges, so a user may be able
            // to post without seeing others' comments, or the reverse.
            upwardComments.CanComment = userPrivileges.Has(ResponsePrivilege.CommentUpward);
            upwardComments.CanViewComments = userPrivileges.Has(ResponsePrivilege.ViewUpwardComments);
            upwardComments.Response = this.response;
            upwardComments.CurrentUser = this.currentUser;
            upwardComments.Direction = CommentDirection.Up;

            // The panel is created with the fixed ID "assessmentsPanel" on every request.
            // SaveResponse finds it by that ID through phAssessments.FindControl, so the ID and
            // the placeholder must stay in step.
            AssessmentsPanel p = (AssessmentsPanel)this.Page.LoadControl("~/Controls/AssessmentsPanel.ascx");
            p.ID = "assessmentsPanel";
            p.Response = this.response;
            p.User = this.currentUser;
            p.CanAssess = userPrivileges.Has(ResponsePrivilege.Assess);
            p.CanViewAssessments = userPrivileges.Has(ResponsePrivilege.ViewAssessments);

            // This sets the visibility of the save, move and reopen buttons and drop-downs from
            // the same privileges, before the panel joins the page.
            ApplyPriviligesToView(userPrivileges, p);

            phAssessments.Controls.Add(p);

            // The move buttons get their text and the drop-downs their user lists only under the
            // matching privilege. Otherwise the lists stay empty, and that count is what
            // btnMoveNext_Click checks for faculty administrators.
            if (userPrivileges.Has(ResponsePrivilege.MoveNext))
            {
                LoadMoveNextButtonText();
                LoadMoveNextDropDown();
            }

            if (userPrivileges.Has(ResponsePrivilege.MovePrevious))
            {
                LoadMovePreviousButtonText();
                LoadMovePreviousDropDown();
            }
        }

        /// <summary>
        /// Runs after OnInit, so response and currentUser are already set and the header can be
        /// filled from them.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // The PDF link opens PrintResponse for this response id in a new window.
            this.hlCreatePdf.NavigateUrl = string.Format("~/PrintResponse.aspx?responseId={0}&mode=pdf", this.response.Id);
            this.hlCreatePdf.Target = "_blank";

            // The return target depends on the user. A System Administrator goes to SystemQueue,
            // the response's owner (matched through AliasOrSelf) to FacultyProfile, and anyone
            // else to DelegateQueue.
            if (this.currentUser.UserType == "System Administrator")
                this.hlReturnLink.NavigateUrl = "~/SystemQueue.aspx";
            else if (this.response.User.Id == this.currentUser.AliasOrSelf.Id)
                this.hlReturnLink.NavigateUrl = "~/FacultyProfile.aspx";
            else
                this.hlReturnLink.NavigateUrl = "~/DelegateQueue.aspx";

            // Any value at all for "mode" in the query string hides the return link, past
            // evaluations and every save and move control. Reopen buttons and the PDF link are
            // left as ApplyPriviligesToView set them.
            if (Request.QueryString["mode"] != null)
            {
                hlReturnLink.Visible = false;
                pastEvaluations.Visible = false;
                btnSaveTop.Visible = false;
                btnSaveBottom.Visible = false;
                btnMoveNextTop.Visible = false;
                ddlMoveNextTop.Visible = false;
                btnMoveNextBottom.Visible = false;
                ddlMoveNextBottom.Visible = false;
                btnMovePreviousTop.Visible = false;
                ddlMovePreviousTop.Visible = false;
                btnMovePreviousBottom.Visible = false;
                ddlMovePreviousBottom.Visible = false;
            }

            this.lblUsername.Text = this.response.User.Login;
            this.lblDisplayName.Text = this.response.User.DisplayName;
            this.lblHospitalTitle.Text = this.response.HospitalTitle;
            this.lblDepartment.Text = this.response.Department;
            this.lblDivision.Text = this.response.Division;
            this.lblEmployeeNumber.Text = this.response.User.EmployeeNumber;

            // The response and the current user are serialized to JSON into hidden fields, so they
            // reach the page on the client.
            this.hfResponse.Value = JsonHelper.Serialize(new ResponseDto(this.response));
            this.hfUser.Value = JsonHelper.Serialize(new UserDto(this.currentUser));
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // Comments, assessments, a CV upload and the response itself are saved before any
            // navigation happens.
            SaveResponse();

            if (this.currentUser.UserType == "System Administrator")
                this.hlReturnLink.NavigateUrl = "~/SystemQueue.aspx";
            else if (this.response.User.Id == this.currentUser.AliasOrSelf.Id)
                Response.Redirect("~/FacultyProfile.aspx");
            else
                Response.Redirect("~/DelegateQueue.aspx");
        }

        /// <summary>
        /// The CommandArgument "Top" reads the top drop-down; any other value reads the bottom one.
        /// Nothing is saved or moved unless page validation passes.
        /// </summary>
        protected void btnMoveNext_Click(object sender, CommandEventArgs e)
        {
            if (this.Page.IsValid)
            {
                SaveResponse();

                var userRepository = new UserRepository();
                IWorkflowPlugin workflowPlugin = PluginLoader.GetWorkflowPlugin();
                // An explicit recipient is used for a System Administrator always, and for a
                // Faculty Administrator only when the next-step drop-down has items. Everyone
                // else, and faculty administrators with an empty list, go through MoveToNextStep
                // and let the plugin choose the next step.
                if (this.currentUser.UserType == "System Administrator" || (this.currentUser.UserType == "Faculty Administrator" && ddlMoveNextTop.Items.Count > 0))
                {
                    User toUser = null;
                    // Convert.ToInt32 parses the selected value, which LoadMoveNextDropDown filled
                    // with user ids.
                    if (e.CommandArgument.ToString() == "Top")
                        toUser = userRepository.GetById(Convert.ToInt32(ddlMoveNextTop.SelectedValue));
                    else
                        toUser = userRepository.GetById(Convert.ToInt32(ddlMoveNextBottom.SelectedValue));
                    workflowPlugin.MoveToStep(this.response, this.currentUser.AliasOrSelf, toUser);
                    if (this.currentUser.UserType == "System Administrator")
                        Response.Redirect("~/SystemQueue.aspx");
                    else if (this.response.User.Id == this.currentUser.AliasOrSelf.Id)
                        Response.Redirect("~/FacultyProfile.aspx");
                    else
                        Response.Redirect("~/DelegateQueue.aspx");
                }
                else
                {
                    workflowPlugin.MoveToNextStep(this.response, this.currentUser.AliasOrSelf);
                    if (this.currentUser.UserType == "System Administrator")
                        this.hlReturnLink.NavigateUrl = "~/SystemQueue.aspx";
                    else if (this.response.User.Id == this.currentUser.AliasOrSelf.Id)
                        Response.Redirect("~/FacultyProfile.aspx");
                    else
                        Response.Redirect("~/DelegateQueue.aspx");
                }
            }
        }

        /// <summary>
        /// This saves and moves back to the user picked in the top or bottom previous-step
        /// drop-down, chosen by CommandArgument as in btnMoveNext_Click. It does not check page
        /// validity first.
        /// </summary>
        protected void btnMovePrevious_Click(object sender, CommandEventArgs e)
        {
            SaveResponse();

            var repo = new UserRepository();
            IWorkflowPlugin plugin = PluginLoader.GetWorkflowPlugin();

            User toUser = null;
            if (e.CommandArgument.ToString() == "Top")
                toUser = repo.GetById(Convert.ToInt32(ddlMovePreviousTop.SelectedValue));
            else
                toUser = repo.GetById(Convert.ToInt32(ddlMovePreviousBottom.SelectedValue));

            plugin.MoveToPreviousStep(this.response, this.currentUser.AliasOrSelf, toUser);

            if (this.currentUser.UserType == "System Administrator")
                this.hlReturnLink.NavigateUrl = "~/SystemQueue.aspx";
            else
                Response.Redirect("~/DelegateQueue.aspx");
        }

        /// <summary>
        /// Reopen goes straight to the workflow plugin without calling SaveResponse, so unsaved
        /// edits on the page are not stored first.
        /// </summary>
        protected void btnReopen_Click(object sender, EventArgs e)
        {
            var repo = new UserRepository();
            IWorkflowPlugin plugin = PluginLoader.GetWorkflowPlugin();
            plugin.Reopen(this.response, this.currentUser.AliasOrSelf);

            if (this.currentUser.UserType == "System Administrator")
                Response.Redirect("~/SystemQueue.aspx");
            else
                Response.Redirect("~/DelegateQueue.aspx");
        }

        /// <summary>
        /// The order is fixed: upward comments, then assessments (only when the panel allows
        /// assessing), then the CV upload, then the response in its own unit of work.
        /// </summary>
        private void SaveResponse()
        {
            if (upwardComments.HasUnsavedComment)
                upwardComments.Save();

            AssessmentsPanel assessmentsPanel = (AssessmentsPanel)phAssessments.FindControl("assessmentsPanel");
            if (assessmentsPanel.CanAssess)
                assessmentsPanel.Save();

            // A CV upload failure is held back rather than thrown, so the response is still saved
            // and committed. Only after that is the wrapped exception rethrown, with the plugin's
            // original exception as its inner exception.
            bool errorState = false;
            Exception cachedException = null;
            if (fuCurriculumVitae.HasFile)
            {
                try
                {
                    IFileStore filePlugin = PluginLoader.GetFileStorePlugin();
                    UploadedFileInfo uploadedFileInfo = filePlugin.SaveCurriculumVitae(this.response, fuCurriculumVitae.FileName, fuCurriculumVitae.FileContent);
                }
                catch (Exception ex)
                {
                    errorState = true;
                    cachedException = new Exception("Error while saving Curriculum Vitae. Please contact the system administrator.", ex);
                }
            }

            // Only the response repository save sits inside this unit of work. The comment,
            // assessment and CV saves above are done through their own calls.
            using (UnitOfWork work = UnitOfWork.Start())
            {
                var repo = new ResponseRepository();
                repo.Save(this.response);
                work.Commit();
            }

            if (errorState)
                throw cachedException;
        }

        /// <summary>
        /// The plugin supplies the label for this response and user, and the bottom button copies
        /// the top one so both read the same.
        /// </summary>
        private void LoadMoveNextButtonText()
        {
            IWorkflowPlugin plugin = PluginLoader.GetWorkflowPlugin();
            btnMoveNextTop.Text = plugin.GetNextStepButtonText(this.response, this.currentUser.AliasOrSelf);
            btnMoveNextBottom.Text = btnMoveNextTop.Text;
        }

        private void LoadMovePreviousButtonText()
        {
            IWorkflowPlugin plugin = PluginLoader.GetWorkflowPlugin();
            btnMovePreviousTop.Text = plugin.GetPreviousStepButtonText(this.response, this.currentUser.AliasOrSelf);
            btnMovePreviousBottom.Text = btnMovePreviousTop.Text;
        }

        /// <summary>
        /// The top and bottom lists get the same users in the same order, each with its Id as the
        /// value. Every item the plugin marks IsDefault is marked selected.
        /// </summary>
        private void LoadMoveNextDropDown()
        {
            IWorkflowPlugin plugin = PluginLoader.GetWorkflowPlugin();
            List<LookupListItem<User>> nextStepUsers = plugin.GetNextStepUsers(this.response, this.currentUser.AliasOrSelf);
            ddlMoveNextTop.Items.Clear();
            ddlMoveNextBottom.Items.Clear();
            foreach (LookupListItem<User> item in nextStepUsers)
            {
                ListItem li = new ListItem();
                li.Text = item.Value.DisplayName;
                li.Value = item.Value.Id.ToString();
                if (item.IsDefault)
                    li.Selected = true;
                ddlMoveNextTop.Items.Add(li);
                // The bottom list gets its own ListItem copy so that selecting in one drop-down
                // does not change the other through a shared item.
                ddlMoveNextBottom.Items.Add(new ListItem(li.Text, li.Value) { Selected = li.Selected });
            }
        }

        /// <summary>
        /// This fills the previous-step lists the same way as LoadMoveNextDropDown, from the
        /// plugin's previous-step users.
        /// </summary>
        private void LoadMovePreviousDropDown()
        {
            IWorkflowPlugin plugin = PluginLoader.GetWorkflowPlugin();
            List<LookupListItem<User>> previousStepUsers = plugin.GetPreviousStepUsers(this.response, this.currentUser.AliasOrSelf);
            ddlMovePreviousTop.Items.Clear();
            ddlMovePreviousBottom.Items.Clear();
            foreach (LookupListItem<User> item in previousStepUsers)
            {
                ListItem li = new ListItem();
                li.Text = item.Value.DisplayName;
                li.Value = item.Value.Id.ToString();
                if (item.IsDefault)
                    li.Selected = true;
                ddlMovePreviousTop.Items.Add(li);
                ddlMovePreviousBottom.Items.Add(new ListItem(li.Text, li.Value) { Selected = li.Selected });
            }
        }

        /// <summary>
        /// Each group of controls is set both ways, shown or hidden, from the privileges. OnLoad
        /// may then hide them again when "mode" is in the query string.
        /// </summary>
        private void ApplyPriviligesToView(ResponsePrivileges privileges, AssessmentsPanel assessmentsPanel)
        {
            // Saving
            if (privileges.Has(ResponsePrivilege.Assess) || privileges.Has(ResponsePrivilege.ManageCurriculumVitae))
            {
                // Either assessing or managing the CV is enough to show both save buttons, since
                // SaveResponse stores both.
                btnSaveTop.Visible = true;
                btnSaveBottom.Visible = true;
            }
            else
            {
                btnSaveTop.Visible = false;
                btnSaveBottom.Visible = false;
            }

            // Move Next
            if (privileges.Has(ResponsePrivilege.MoveNext))
            {
                btnMoveNextTop.Visible = true;
                // The next-step drop-downs are shown only to System and Faculty Administrators;
                // other users see just the button. The previous-step drop-downs below have no such
                // limit.
                ddlMoveNextTop.Visible = this.currentUser.UserType == "System Administrator" || this.currentUser.UserType == "Faculty Administrator";

                btnMoveNextBottom.Visible = true;
                ddlMoveNextBottom.Visible = this.currentUser.UserType == "System Administrator" || this.currentUser.UserType == "Faculty Administrator";
            }
            else
            {
                btnMoveNextTop.Visible = false;
                ddlMoveNextTop.Visible = false;

                btnMoveNextBottom.Visible = false;
                ddlMoveNextBottom.Visible = false;
            }

            // Move Previous
            if (privileges.Has(ResponsePrivilege.MovePrevious))
            {
                btnMovePreviousTop.Visible = true;
                ddlMovePreviousTop.Visible = true;

                btnMovePreviousBottom.Visible = true;
                ddlMovePreviousBottom.Visible = true;
            }
            else
            {
                btnMovePreviousTop.Visible = false;
                ddlMovePreviousTop.Visible = false;

                btnMovePreviousBottom.Visible = false;
                ddlMovePreviousBottom.Visible = false;
            }

            // Reopen
            if (privileges.Has(ResponsePrivilege.Reopen))
            {
                // Reopen is offered only with the Reopen privilege, on both the top and bottom
                // button.
                btnReopenTop.Visible = true;
                btnReopenBottom.Visible = true;
            }
            else
            {
                btnReopenTop.Visible = false;
                btnReopenBottom.Visible = false;
            }
        }
    }
}
