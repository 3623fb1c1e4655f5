/*
 * Code-behind for the reviewer's queue page: OnInit requires a signed-in user, OnLoad fills the
 * year filter once and shows the queue, and the filter button reloads it. All data comes from the
 * queue plug-in, queried for AliasOrSelf, so a faculty administrator sees the queue of the first
 * user he acts for. The returned view also sets the title, the link visibility and two column
 * headers.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;

namespace SelfEvaluation
{
    /// <summary>
    /// The responses in whose workflows the user reviews: all of them, or those waiting at his step.
    /// </summary>
    public class DelegateQueue : Page
    {
        protected Literal ltrPageTitle;
        protected DropDownList ddlShow;
        protected DropDownList ddlYear;
        protected TextBox tbNameFilter;
        protected Button btnFilter;
        protected HyperLink hlMyEvaluations;
        protected HyperLink hlAdminHome;
        protected GridView gvQueue;

        private User currentUser;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            currentUser = UserSession.Current.LoginUser;
            if (currentUser == null)
            {
                // PathAndQuery starts with "/", which Login accepts as a local redirect, so the
                // user returns here after signing in; Response.Redirect ends the request, so
                // OnLoad never runs without a user.
                Response.Redirect(string.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!IsPostBack)
            {
                // Items are added only on the first request because view state restores them on
                // postbacks; the empty value of All passes through ToNullableInt.
                ddlYear.Items.Add(new ListItem("All", string.Empty));
                foreach (var year in PluginLoader.GetQueuePlugin().GetDelegateQueueYearFilterValues(currentUser.AliasOrSelf))
                {
                    ddlYear.Items.Add(new ListItem(year.Text, year.Value.ToString()));
                }
                RefreshQueue();
            }
        }

        protected void btnFilter_Click(object sender, EventArgs e)
        {
            RefreshQueue();
        }

        private void RefreshQueue()
        {
            // Any value other than ActionRequired falls back to all items.
            var showFilter = ddlShow.SelectedValue == "ActionRequired" ? QueueShowFilter.ActionRequired : QueueShowFilter.All;
            var view = PluginLoader.GetQueuePlugin().GetDelegateQueueView(currentUser.AliasOrSelf, showFilter, ddlYear.SelectedValue.ToNullableInt(), tbNameFilter.Text, new PagedQueryConfiguration());
            ltrPageTitle.Text = Server.HtmlEncode(view.PageTitle);
            hlMyEvaluations.Visible = view.ShowMyEvaluationsLink;
            hlAdminHome.Visible = view.ShowAdminHomeLink;
            // Headers are set by index, so the primary and secondary delegate columns must stay
            // second and third in the grid markup.
            gvQueue.Columns[1].HeaderText = view.PrimaryDelegateColumnTitle;
            gvQueue.Columns[2].HeaderText = view.SecondaryDelegateColumnTitle;
            gvQueue.DataSource = view.QueueItems;
            gvQueue.DataBind();
        }
    }
}
