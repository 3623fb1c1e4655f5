/*
 * An admin page that lists evaluation templates and lets the user copy a template to a new
 * department, year and review type, or delete one that is not yet in use. OnInit loads the
 * logged-in user and their administrator assignments into two fields that every later handler
 * reads. RefreshEvaluationList builds the grid's data and fills the copy dropdowns; Faculty
 * Administrators see only departments where they hold a department-wide assignment. The copy and
 * delete handlers read their targets from hidden fields, check rights with CanManageDepartment,
 * change data inside a unit of work, then refresh and rebind the grid.
 */
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace SelfEvaluation.Admin.Evaluations
{
    public partial class List : System.Web.UI.Page
    {
        /// <summary>
        /// Runs before Page_Load and the click handlers, so the user and assignment fields are set
        /// before anything reads them. Response.Redirect(string) ends the response, so the code
        /// after a redirect does not run for that request.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            currentUser = UserSession.Current.LoginUser;
            if (currentUser == null)
            {
                Response.Redirect(String.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
            }

            AdministratorAssignmentRepository administratorAssignmentRepository = new AdministratorAssignmentRepository();
            this.assignments = administratorAssignmentRepository.GetForUser(currentUser.Id);

            // A user without department-level purview is sent away before any list or button
            // handling happens.
            if (!currentUser.HasDepartmentLevelPurview(assignments))
            {
                Response.Redirect("~/Error.aspx?errorKey=permissionError");
            }

            // The flash panel starts hidden on every request, so a message shows only if a later
            // step in the same request displays it.
            this.pnlFlash.Visible = false;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            RefreshEvaluationList();
        }

        /// <summary>
        /// The hidden fields carry the source template id and the chosen target department, year
        /// and review type.
        /// </summary>
        protected void btnCopyEvaluation_Click(object sender, EventArgs e)
        {
            int? evaluationIdToCopy = FormValue.ToNullableInt(this.hfEvaluationId.Value);
            int? departmentIdForCopy = FormValue.ToNullableInt(this.hfDepartmentId.Value);
            int? yearForCopy = FormValue.ToNullableInt(this.hfYear.Value);
            string reviewTypeForCopy = this.hfReviewType.Value;

            EvaluationRepository evaluationRepository = new EvaluationRepository();
            Evaluation evaluationBeingCopied = evaluationRepository.GetById(evaluationIdToCopy.Value);
            // Both the source template's department and the target department must be manageable,
            // so a user cannot copy out of, or into, a department they do not administer.
            if (!CanManageDepartment(evaluationBeingCopied.Department.Id) || !CanManageDepartment(departmentIdForCopy.Value))
            {
                Response.Redirect("~/Error.aspx?errorKey=permissionError");
            }
            List<Evaluation> evaluationsForDepartment = evaluationRepository.EvaluationsForDepartment(departmentIdForCopy.Value);
            // Finds an existing template with the same department, year and review type.
            // SingleOrDefault throws if more than one matches.
            Evaluation existingTemplateForCopy = evaluationsForDepartment.SingleOrDefault(evaluation => evaluation.Department.Id == departmentIdForCopy && evaluation.Year == yearForCopy && evaluation.ReviewType == reviewTypeForCopy);

            if (existingTemplateForCopy == null)
            {
                // A copy is made only when no such template exists. Otherwise the duplicate error
                // is flashed and nothing is saved.
                CopyEvaluation(evaluationIdToCopy.Value, departmentIdForCopy.Value, yearForCopy.Value, reviewTypeForCopy);
            }
            else
            {
                List<string> errors = new List<string>();
                errors.Add("There is already an evaluation template for the selected year, department, and review type.");
                PageExtensions.FlashErrors(this, pnlFlash, errors);
            }

            // The grid's data source is rebuilt and rebound so the new or rejected state shows in
            // this response.
            RefreshEvaluationList();
            this.rgEvaluations.Rebind();
        }

        protected void btnDeleteEvaluation_Click(object sender, EventArgs e)
        {
            int? evaluationIdToDelete = FormValue.ToNullableInt(this.hfEvaluationId.Value);

            using (UnitOfWork work = UnitOfWork.Start())
            {
                EvaluationRepository evaluationRepository = new EvaluationRepository();
                Evaluation evaluationToDelete = evaluationRepository.GetById(evaluationIdToDelete.Value);
                if (!CanManageDepartment(evaluationToDelete.Department.Id))
                {
                    Response.Redirect("~/Error.aspx?errorKey=permissionError");
                }

                List<string> errors = new List<string>();

                // Only evaluations whose status is neither Active nor Archived are deleted. The
                // commit below still runs when the delete is refused, but nothing was changed in
                // that case.
                if (evaluationToDelete.Status == "Active" || evaluationToDelete.Status == "Archived")
                {
                    errors.Add("An evaluation can only be deleted when it has a status of pending.");
                    PageExtensions.FlashErrors(this, pnlFlash, errors);
                }
                else
                {
                    evaluationRepository.Delete(evaluationToDelete);
                }

                work.Commit();
            }

            RefreshEvaluationList();
            this.rgEvaluations.Rebind();
        }

        protected void rgEvaluations_NeedDataSource(object source, Telerik.Web.UI.GridNeedDataSourceEventArgs e)
        {
            RefreshEvaluationList();
        }

        /// <summary>
        /// For each data row, this tags the row with the evaluation id, writes the review type into
        /// its cell, and shows the edit and delete links only for evaluations that are not
        /// Archived.
        /// </summary>
        protected void rgEvaluations_ItemDataBound(object sender, Telerik.Web.UI.GridItemEventArgs e)
        {
            if (e.Item is Telerik.Web.UI.GridDataItem)
            {
                Telerik.Web.UI.GridDataItem item = e.Item as Telerik.Web.UI.GridDataItem;
                Evaluation evaluation = (Evaluation)e.Item.DataItem;

                // The evaluation id is exposed as a data-id attribute on the row element.
                item.Attributes.Add("data-id", evaluation.Id.ToString());

                GridEditableItem editableItem = (GridEditableItem)item;
                editableItem["ReviewType"].Text = evaluation.ReviewType;

                PlaceHolder phEditLink = (PlaceHolder)item.FindControl("phEditLink");

                if (evaluation.Status == "Archived")
                {
                    phEditLink.Visible = false;
                }
                else
                {
                    phEditLink.Visible = true;
                }

                PlaceHolder phDeleteLink = (PlaceHolder)item.FindControl("phDeleteLink");

                if (evaluation.Status == "Archived")
                {
                    phDeleteLink.Visible = false;
                }
                else
                {
                    phDeleteLink.Visible = true;
                }
            }
        }

        #region Form and State Helpers

        /// <summary>
        /// Called on every load, from NeedDataSource and after each action. The year and department
        /// dropdowns are rebuilt each time.
        /// </summary>
        private void RefreshEvaluationList()
        {
            int year = DateTime.Now.Year;

            this.ddlYearForCopy.Items.Clear();
            // Years run from 2008 through next year, with the current year preselected. If the
            // current year is Y, the list holds 2008 up to Y+1.
            for (int i = 2008; i <= year + 1; i++)
            {
                ListItem item = new ListItem(i.ToString(), i.ToString());
                if (i == year) item.Selected = true;

                this.ddlYearForCopy.Items.Add(item);
            }

            DepartmentRepository departmentRepository = new DepartmentRepository();
            List<Department> allDepartments = departmentRepository.GetAll();
            List<Department> userDepartments = new List<Department>();

            // For a Faculty Administrator, a department qualifies only when an assignment names it
            // with both Division and Subdivision null. Other user types get every department.
            if (currentUser.UserType == "Faculty Administrator")
            {
                foreach (Department department in allDepartments)
                {
                    int count = assignments.Count(x => x.Department.Id == department.Id && x.Division == null && x.Subdivision == null);
                    if (count > 0) userDepartments.Add(department);
                }
            }
            else
            {
                userDepartments = allDepartments;
            }

            this.ddlDepartmentForCopy.DataSource = userDepartments;
            this.ddlDepartmentForCopy.DataTextField = "Name";
            this.ddlDepartmentForCopy.DataValueField = "Id";
            this.ddlDepartmentForCopy.DataBind();

            // =================================
            // = Post-bind list transformation =
            // =================================
            EvaluationRepository evaluationRepository = new EvaluationRepository();
            // Evaluations are filtered by their department using the same department-wide rule as
            // the dropdown.
            List<Evaluation> allEvaluations = evaluationRepository.GetAll();

            List<Evaluation> usersEvaluations = new List<Evaluation>();

            if (currentUser.UserType == "Faculty Administrator")
            {
                foreach (Evaluation evaluation in allEvaluations)
                {
                    int count = assignments.Count(x => x.Department.Id == evaluation.Department.Id && x.Division == null && x.Subdivision == null);
                    if (count > 0) usersEvaluations.Add(evaluation);
                }
            }
            else
            {
                usersEvaluations = allEvaluations;
            }

            // The data source is only set here. Binding happens through the grid's own cycle or an
            // explicit Rebind.
            this.rgEvaluations.DataSource = usersEvaluations;
        }

        /// <summary>
        /// The clone keeps the source template's content. Year, department and review type are
        /// replaced with the chosen values, and the status is reset to Pending, so the copy can
        /// still be edited or deleted. It is saved in its own unit of work.
        /// </summary>
        private void CopyEvaluation(int evaluationIdToCopy, int departmentIdForCopy, int yearForCopy, string reviewTypeForCopy)
        {
            using (UnitOfWork work = UnitOfWork.Start())
            {
                EvaluationRepository evaluationRepository = new EvaluationRepository();
                DepartmentRepository departmentRepository = new DepartmentRepository();

                Evaluation evaluationBeingCopied = evaluationRepository.GetById(evaluationIdToCopy);
                Evaluation newEvaluation = evaluationBeingCopied.Clone();

                newEvaluation.Year = yearForCopy;
                newEvaluation.Department = departmentRepository.GetById(departmentIdForCopy);
                newEvaluation.ReviewType = reviewTypeForCopy;
                newEvaluation.Status = "Pending";

                evaluationRepository.Save(newEvaluation);

                work.Commit();
            }
        }

        /// <summary>
        /// Any user type other than Faculty Administrator may manage every department. A Faculty
        /// Administrator needs an assignment for that department with no division or subdivision.
        /// </summary>
        private bool CanManageDepartment(int departmentId)
        {
            if (currentUser.UserType != "Faculty Administrator") return true;
            return assignments.Any(x => x.Department.Id == departmentId && x.Division == null && x.Subdivision == null);
        }
        #endregion

        #region Private Variables
        /// <summary>
        /// Both fields are set in OnInit and read by every handler after it.
        /// </summary>
        private User currentUser = null;
        private List<AdministratorAssignment> assignments = null;
        #endregion
    }
}
