/*
 * Lets a system administrator keep a three-level hierarchy of departments, divisions and
 * subdivisions on one page. OnInit turns away anyone who isn't logged in or isn't a "System
 * Administrator" before any handler runs. Each save or delete handler reads the record ids from
 * the hidden fields hfDepartmentId, hfDivisionId and hfSubdivisionId. It does its work inside a
 * unit of work and commits. It then calls RefreshDepartmentList to rebind the repeater, so the
 * page always shows the state after the change.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelfEvaluation.Configuration;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;

namespace SelfEvaluation.Admin.Departments
{
    public partial class List : System.Web.UI.Page
    {
        /// <summary>
        /// The access check runs at init, before load and before any button handler, so an
        /// unauthorised request never reaches the data code below.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            var currentUser = UserSession.Current.LoginUser;
            
            if (currentUser == null)
            {
                // The current path and query go along as the redirect value, so the user can come
                // back here after logging in. Response.Redirect with only a URL ends the request,
                // so the UserType check below is reached only with a logged-in user.
                Response.Redirect(String.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
            }
                        
            // This is an exact, case-sensitive string match: any other user type is sent to the
            // permission error page.
            if (currentUser.UserType != "System Administrator")
            {
                Response.Redirect("~/Error.aspx?errorKey=permissionError");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // The list is bound only on the first request. On a postback each handler rebinds it
            // after changing data, so binding here too would only repeat the query.
            if (!Page.IsPostBack)
            {
                RefreshDepartmentList();
            }
        }

        /// <summary>
        /// Loads every department and binds them to rptDepartments. The first load and each save or
        /// delete handler share this method.
        /// </summary>
        private void RefreshDepartmentList()
        {
            var departmentRepo = new DepartmentRepository();
            var departments = departmentRepo.GetAll();
            rptDepartments.DataSource = departments;
            rptDepartments.DataBind();
        }

        protected void btnSaveDepartment_Click(object sender, EventArgs e)
        {
            using (var uow = UnitOfWork.Start())
            {
                var departmentRepo = new DepartmentRepository();

                var department = (Domain.Entities.Department)null;
                // A hidden-field value that ToNullableInt turns into a number means the department
                // with that id is edited. Otherwise a new department is created.
                if (hfDepartmentId.Value.ToNullableInt().HasValue)
                {
                    department = departmentRepo.GetById(hfDepartmentId.Value.ToNullableInt().Value);
                }
                else
                {
                    department = new Domain.Entities.Department();
                }

                department.Name = tbDepartmentName.Text;

                // The same Save call handles both the new and the loaded department.
                departmentRepo.Save(department);

                uow.Commit();

            }
            // This runs after the unit of work has been committed and disposed, so the repeater
            // reads the saved change.
            RefreshDepartmentList();
        }

        protected void btnSaveDivision_Click(object sender, EventArgs e)
        {
            using (var uow = UnitOfWork.Start())
            {
                var departmentRepo = new DepartmentRepository();
                var divisonRepo = new DivisionRespository();                

                var division = (Domain.Entities.Division)null;
                // hfDivisionId picks the division to edit. With no id, a new division is created.
                if (hfDivisionId.Value.ToNullableInt().HasValue)
                {
                    division = divisonRepo.GetById(hfDivisionId.Value.ToNullableInt().Value);
                }
                else
                {
                    division = new Domain.Entities.Division();
                }

                division.Name = tbDivisionName.Text;

                // The parent department comes from hfDepartmentId. When that field holds no id, an
                // existing division keeps its department, and a new one gets none set here.
                if (hfDepartmentId.Value.ToNullableInt().HasValue)
                {
                    division.Department = departmentRepo.GetById(hfDepartmentId.Value.ToNullableInt().Value);
                }

                divisonRepo.Save(division);

                uow.Commit();

            }
            RefreshDepartmentList();
        }

        protected void btnSaveSubdivision_Click(object sender, EventArgs e)
        {
            using (var uow = UnitOfWork.Start())
            {
                var divisionRepo = new DivisionRespository();
                var subdivisionRepo = new SubdivisionRespository();

                var subdivision = (Domain.Entities.Subdivision)null;
                if (hfSubdivisionId.Value.ToNullableInt().HasValue)
                {
                    subdivision = subdivisionRepo.GetById(hfSubdivisionId.Value.ToNullableInt().Value);
                }
                else
                {
                    subdivision = new Domain.Entities.Subdivision();
                }

                subdivision.Name = tbSubdivisionName.Text;

                // The parent division comes from hfDivisionId. With no id there, the subdivision's
                // Division is left as it was.
                if (hfDivisionId.Value.ToNullableInt().HasValue)
                {
                    subdivision.Division = divisionRepo.GetById(hfDivisionId.Value.ToNullableInt().Value);
                }

                subdivisionRepo.Save(subdivision);

                uow.Commit();

            }
            RefreshDepartmentList();
        }


        protected void btnDeleteDepartment_Click(object sender, EventArgs e)
        {
            using (var uow = UnitOfWork.Start())
            {
                var departmentRepo = new DepartmentRepository();

                var department = (Domain.Entities.Department)null;
                // With no id in the field, department stays null.
                if (hfDepartmentId.Value.ToNullableInt().HasValue)
                {
                    department = departmentRepo.GetById(hfDepartmentId.Value.ToNullableInt().Value);
                }

                // If no id was given or no department was found, nothing is deleted, but the
                // commit and the refresh still run.
                if (department != null)
                {
                    departmentRepo.Delete(department);
                }

                uow.Commit();

            }
            RefreshDepartmentList();
        }

        protected void btnDeleteDivision_Click(object sender, EventArgs e)
        {
            using (var uow = UnitOfWork.Start())
            {                
                var divisonRepo = new DivisionRespository();

                var division = (Domain.Entities.Division)null;
                // The same pattern as the department delete: an empty field or an unknown id
                // leaves nothing to delete.
                if (hfDivisionId.Value.ToNullableInt().HasValue)
                {
                    division = divisonRepo.GetById(hfDivisionId.Value.ToNullableInt().Value);
                }

                if (division != null)
                {
                    divisonRepo.Delete(division);
                }

                uow.Commit();

            }
            RefreshDepartmentList();
        }

        protected void btnDeleteSubdivision_Click(object sender, EventArgs e)
        {
            using (var uow = UnitOfWork.Start())
            {
                var subdivisionRepo = new SubdivisionRespository();

                var subdivision = (Domain.Entities.Subdivision)null;
                // An empty field or an unknown id skips the delete; the list is still refreshed.
                if (hfSubdivisionId.Value.ToNullableInt().HasValue)
                {
                    subdivision = subdivisionRepo.GetById(hfSubdivisionId.Value.ToNullableInt().Value);
                }

                if (subdivision != null)
                {
                    subdivisionRepo.Delete(subdivision);
                }

                uow.Commit();

            }
            RefreshDepartmentList();
        }



    }
}
