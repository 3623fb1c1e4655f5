/*
 * Builds the custom report page for administrators. It admits only system and faculty
 * administrators and takes the chosen department, division and subdivision from the posted
 * dropdowns or the query string. It then fills the three cascading dropdowns with only the units
 * the user's administrator assignments allow. When a department is chosen, it writes evaluations,
 * divisions, subdivisions and two title lists as JSON into hidden fields so the rendered page
 * carries them. OnPreInit sets currentUser, OnInit sets the selected ids, and OnLoad and the
 * Populate methods then read them and may replace the ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Domain.Dto;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Admin.Reports
{
    public partial class CustomReport : System.Web.UI.Page
    {
        private User currentUser = null;
        /// <summary>
        /// Selected ids start null. OnInit fills them from the request, and each Populate method
        /// may overwrite its own id with the value its dropdown ends up on.
        /// </summary>
        private int? selectedDepartmentId = null;
        private int? selectedDivisionId = null;
        private int? selectedSubdivisionId = null;
        protected override void OnPreInit(EventArgs e)
        {
            // interrupt if not logged in
            currentUser = UserSession.Current.LoginUser;
            if (currentUser == null)
            {
                // Response.Redirect with one argument ends the response, so a missing user never
                // reaches the permission check below. The current path and query are passed along
                // so login can return here.
                Response.Redirect(string.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
            }
            // check for correct permissions
            if (currentUser.UserType != "System Administrator" && currentUser.UserType != "Faculty Administrator")
            {
                // Only these two exact user type strings may stay on this page. Every other value
                // is sent back to the admin home page.
                Response.Redirect("~/Admin/Home.aspx");
            }
        }
        /// <summary>
        /// Postback data is not yet loaded into the controls during OnInit, so each dropdown's
        /// value is read straight from Request.Form by its UniqueID. A posted value wins, and the
        /// query string is used only when the form has no usable number.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // read department from form or query string
            selectedDepartmentId = Request.Form[ddlDepartment.UniqueID].ToNullableInt();
            if (!selectedDepartmentId.HasValue)
            {
                selectedDepartmentId = Request.QueryString["departmentId"].ToNullableInt();
            }
            // read division from form or query string
            selectedDivisionId = FormValue.ToNullableInt(Request.Form, ddlDivision.UniqueID);
            if (!selectedDivisionId.HasValue)
            {
                selectedDivisionId = FormValue.ToNullableInt(Request.QueryString, "divisionId");
            }
            // read subdivision from form or query string
            selectedSubdivisionId = FormValue.ToNullableInt(Request.Form, ddlSubdivision.UniqueID);
            if (!selectedSubdivisionId.HasValue)
            {
                selectedSubdivisionId = FormValue.ToNullableInt(Request.QueryString, "subdivisionId");
            }
        }
        protected override void OnLoad(EventArgs e)
        {
            // get data lists
            DepartmentRepository departmentRepository = new DepartmentRepository();
            List<Department> departments = departmentRepository.GetAll();
            AdministratorAssignmentRepository administratorAssignmentRepository = new AdministratorAssignmentRepository();
            // These assignments drive every filter in the Populate methods unless the user is a
            // system administrator.
            List<AdministratorAssignment> assignments = administratorAssignmentRepository.GetForUser(currentUser.Id);
            // populate lists
            PopulateDepartmentList(departments, assignments);
            // PopulateDepartmentList has already swapped a requested id the user may not see for
            // the list's current selection. Division lookups therefore start from a department the
            // user is offered.
            if (selectedDepartmentId != null)
            {
                // get Division and Subdivision lists
                Department department = departments.FirstOrDefault(x => x.Id == selectedDepartmentId.Value);
                PopulateDivisionList(department.Divisions.ToList(), assignments);
                if (selectedDivisionId != null)
                {
                    Division division = department.Divisions.FirstOrDefault(x => x.Id == selectedDivisionId.Value);
                    PopulateSubdivisionList(division.Subdivisions.ToList(), assignments);
                }
                else
                {
                    // With no division chosen, the subdivision list is emptied so items from an
                    // earlier request do not linger.
                    ddlSubdivision.Items.Clear();
                }
            }
            else
            {
                // With no department there is nothing to cascade, so both child lists are emptied.
                ddlDivision.Items.Clear();
                ddlSubdivision.Items.Clear();
            }
            // get evaluations
            if (selectedDepartmentId != null)
            {
                EvaluationRepository evaluationRepository = new EvaluationRepository();
                // The newest year comes first, and within a year the evaluations are ordered by
                // ReviewType descending.
                List<Evaluation> evaluations = evaluationRepository.EvaluationsForDepartmentAndDivision(selectedDepartmentId.Value, selectedDivisionId).OrderByDescending(eval => eval.Year).ThenByDescending(eval => eval.ReviewType).ToList();
                List<EvaluationDto> evaluationDtos = new List<EvaluationDto>();
                foreach(Evaluation evaluation in evaluations)
                {
                    evaluationDtos.Add(new EvaluationDto(evaluation));
                }
                hfEvaluationsJson.Value = JsonHelper.Serialize(evaluations);
            
                // create division and subdivision lists
                Department dicDepartment = departments.FirstOrDefault(x => x.Id == selectedDepartmentId);
                List<DivisionDto> divs = new List<DivisionDto>();
                List<SubdivisionDto> subs = new List<SubdivisionDto>();
                // This flattens every division of the department and every subdivision under them
                // without the assignment filtering the dropdowns apply. A department with two
                // divisions of three subdivisions each yields two division DTOs and six
                // subdivision DTOs.
                foreach(Division div in dicDepartment.Divisions)
                {
                    divs.Add(new DivisionDto(div));
                    foreach(Subdivision sub in div.Subdivisions)
                    {
                        subs.Add(new SubdivisionDto(sub));
                    }
                }
                hfDivisionsJson.Value = JsonHelper.Serialize(divs);
                hfSubdivisionsJson.Value = JsonHelper.Serialize(subs);

                // create ranks and titles
                TitleRespository titleRepository = new TitleRespository();
                List<Title> titles = titleRepository.GetAll();
                // Titles are split by exact TitleType string, so a title with any other type lands
                // in neither hidden field.
                List<Title> torrelioTitles = titles.Where(x => x.TitleType == "Hospital").ToList();
                hfTorrelioRanksJson.Value = Newtonsoft.Json.JsonConvert.SerializeObject(torrelioTitles);
                List<Title> msTitles = titles.Where(x => x.TitleType == "Medical School").ToList();
                hfMedSchoolTitlesJson.Value = Newtonsoft.Json.JsonConvert.SerializeObject(msTitles);
            }

        }
        /// <summary>
        /// Rebuilds the department dropdown and keeps the requested department only if it survived
        /// the filter. Otherwise it adopts whatever the dropdown reports as selected, which for a
        /// freshly filled DropDownList is its first item.
        /// </summary>
        void PopulateDepartmentList(List<Department> departments, List<AdministratorAssignment> assignments)
        {
            ddlDepartment.Items.Clear();
            foreach (Department department in departments)
            {
                // A non-system administrator sees a department when at least one assignment points
                // at it, whether that assignment is at department, division or subdivision level.
                if (currentUser.UserType == "System Administrator" || assignments.Count(x => x.Department.Id == department.Id) > 0)
                    ddlDepartment.Items.Add(new ListItem(department.Name, department.Id.ToString()));
            }
            if (selectedDepartmentId != null && ddlDepartment.Items.FindByValue(selectedDepartmentId.ToString()) != null)
            {
                ddlDepartment.SelectedValue = selectedDepartmentId.Value.ToString();
            }
            else
            {
                selectedDepartmentId = ddlDepartment.SelectedValue.ToNullableInt();
            }
        }
        /// <summary>
        /// A department-wide assignment is one with no Division, and it grants "Any" plus every
        /// division. Otherwise only divisions named in an assignment are listed. For example, a
        /// user assigned only to division 7 gets a one-item list, so a request for division 9 falls
        /// back to 7.
        /// </summary>
        void PopulateDivisionList(List<Division> divisions, List<AdministratorAssignment> assignments)
        {
            ddlDivision.Items.Clear();
            if (currentUser.UserType == "System Administrator" || assignments.Count(x => x.Department.Id == selectedDepartmentId && x.Division == null) > 0)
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
            // The requested division is kept only when it is in the rebuilt list, so a hand-edited
            // query string cannot select a division the user was not offered.
            if (selectedDivisionId != null && ddlDivision.Items.FindByValue(selectedDivisionId.ToString()) != null)
            {
                ddlDivision.SelectedValue = selectedDivisionId.Value.ToString();
            }
            else
            {
                selectedDivisionId = ddlDivision.SelectedValue.ToNullableInt();
            }
        }
        /// <summary>
        /// Full access here comes from being a system administrator, holding a department-wide
        /// assignment for the selected department, or holding a division assignment for the
        /// selected division with no subdivision. Anyone else gets only the subdivisions named in
        /// their own assignments.
        /// </summary>
        void PopulateSubdivisionList(List<Subdivision> subdivisions, List<AdministratorAssignment> assignments)
        {
            ddlSubdivision.Items.Clear();
            if (currentUser.UserType == "System Administrator" || assignments.Count(x => x.Department.Id == selectedDepartmentId && x.Division == null) > 0 ||
                  assignments.Count(x => x.Division != null && x.Division.Id == selectedDivisionId && x.Subdivision == null) > 0)
            {
                // "Any" is added only when the division has subdivisions, so an empty division
                // leaves the list empty.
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
            if (selectedSubdivisionId != null && ddlSubdivision.Items.FindByValue(selectedSubdivisionId.ToString()) != null)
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
