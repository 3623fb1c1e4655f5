/*
 * Code-behind for the system administrator's response list. OnInit admits only a signed-in System
 * Administrator. OnLoad fills the year, department and division filters once and loads the grid,
 * and the filter button and the delete command reload it. RefreshQueue passes the selected filters
 * to the queue plug-in, binds the result and rebuilds the print-all link from the same filters.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;

namespace SelfEvaluation
{
    /// <summary>
    /// Every response, for the system administrator: filtered by year, department, division and last name,
    /// with the responses not yet started deletable and the filtered ones printable as one zip.
    /// </summary>
    public class SystemQueue : Page
    {
        protected DropDownList ddlYear;
        protected DropDownList ddlDepartment;
        protected DropDownList ddlDivision;
        protected TextBox tbNameFilter;
        protected Button btnFilter;
        protected HyperLink hlPrintAll;
        protected GridView gvQueue;

        private User currentUser;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            currentUser = UserSession.Current.LoginUser;
            if (currentUser == null)
            {
                // Response.Redirect ends the request, so the type check below runs only with a
                // user.
                Response.Redirect(string.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
            }
            if (currentUser.UserType != "System Administrator")
            {
                // Any other user type, Department Chair included, is sent to the error page.
                Response.Redirect("~/Error.aspx?errorKey=permissionError");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!IsPostBack)
            {
                // Items are added only on the first request, as view state keeps them and the
                // selections on postbacks; each list starts with All, whose empty value goes
                // through ToNullableInt.
                ddlYear.Items.Add(new ListItem("All", string.Empty));
                foreach (var year in PluginLoader.GetAdministrationPlugin().GetReportYearFilterValues(currentUser))
                {
                    ddlYear.Items.Add(new ListItem(year.Text, year.Value.ToString()));
                }
                ddlDepartment.Items.Add(new ListItem("All", string.Empty));
                foreach (var department in new DepartmentRepository().GetAll())
                {
                    ddlDepartment.Items.Add(new ListItem(department.Name, department.Id.ToString()));
                }
                ddlDivision.Items.Add(new ListItem("All", string.Empty));
                foreach (var division in new DivisionRespository().GetAll())
                {
                    ddlDivision.Items.Add(new ListItem(division.Name, division.Id.ToString()));
                }
                RefreshQueue();
            }
        }

        protected void btnFilter_Click(object sender, EventArgs e)
        {
            RefreshQueue();
        }

        protected void gvQueue_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName != "DeleteResponse")
            {
                return;
            }

            // The delete runs inside a unit of work, and Commit is called whether or not anything
            // was deleted.
            using (var unitOfWork = UnitOfWork.Start())
            {
                var responses = new ResponseRepository();
                var response = responses.GetById(Convert.ToInt32(e.CommandArgument));
                // An unknown id, or a response whose status is anything but exactly "Not Started",
                // is left in place without notice.
                if (response != null && response.Status == "Not Started")
                {
                    responses.Delete(response);
                }
                unitOfWork.Commit();
            }
            // Reloading after the commit drops the deleted row from the grid.
            RefreshQueue();
        }

        private void RefreshQueue()
        {
            var year = ddlYear.SelectedValue.ToNullableInt();
            var departmentId = ddlDepartment.SelectedValue.ToNullableInt();
            var divisionId = ddlDivision.SelectedValue.ToNullableInt();
            var items = PluginLoader.GetQueuePlugin().GetSystemQueueItems(currentUser, year, departmentId, divisionId, tbNameFilter.Text, new PagedQueryConfiguration());
            gvQueue.DataSource = items;
            gvQueue.DataBind();

            // An unset year is written as 0, while unset department and division ids give empty
            // values: year 2015, no department, division 4 and filter "Smith" give
            // year=2015&departmentId=&divisionId=4&nameFilter=Smith.
            var query = new[] { "year=" + (year.HasValue ? year.ToString() : "0"), "departmentId=" + departmentId, "divisionId=" + divisionId, "nameFilter=" + Server.UrlEncode(tbNameFilter.Text) };
            hlPrintAll.NavigateUrl = "~/Admin/Evaluations/PrintResponses.aspx?" + string.Join("&", query);
            // The link appears only when a year is chosen and the filtered list has items, so the
            // year=0 form is never shown.
            hlPrintAll.Visible = year.HasValue && items.Any();
        }
    }
}
