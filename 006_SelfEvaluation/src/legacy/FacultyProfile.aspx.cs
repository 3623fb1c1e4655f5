/*
 * Shows the logged-in user's profile details and a grid of their queue items, with per-row links
 * to download a CV and to view, edit or recall a response. Requests with no session user are sent
 * to the login page during init, before load reads that user. Load fills the labels and gives the
 * grid its data source from the queue plugin, and the grid's NeedDataSource event fetches the same
 * list again. Each bound row is set up from its FacultyQueueItem flags. A recall click passes the
 * response through the workflow plugin, then fetches the list again and rebinds the grid so the
 * row shows its new state.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;
using Telerik.Web.UI;

namespace SelfEvaluation
{
    public partial class FacultyProfile : System.Web.UI.Page
    {
        /// <summary>
        /// Set in OnLoad from the session and read later by the row binding handler to put the
        /// viewer's id on the CV lookup.
        /// </summary>
        private User loginUser = null;

        protected override void OnInit(EventArgs e)
        {            
            if (UserSession.Current.LoginUser == null)
            {
                // The current path and query go along so the login page can send the user back
                // here afterwards.
                Response.Redirect(String.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            loginUser = UserSession.Current.LoginUser;
            
            // don't allow faculty delegation for a faculty user, who can't be linked
            if (loginUser.UserType == "Faculty" && loginUser.CanBeLinkedUser == false)
            {
                hlDelegateQueueLink.Visible = false;
            }

            lblUsername.Text = loginUser.Login;
            lblDisplayName.Text = loginUser.DisplayName;
            lblTorrelioRank.Text = loginUser.TorrelioRank;
            // A missing department, division or subdivision shows as an empty label instead of
            // failing on a null reference.
            lblDepartment.Text = loginUser.Department != null ? loginUser.Department.Name : String.Empty;
            lblPrimaryDivision.Text = loginUser.PrimaryDivision != null ? loginUser.PrimaryDivision.Name : String.Empty;
            lblPrimarySubdivision.Text = loginUser.PrimarySubdivision != null ? loginUser.PrimarySubdivision.Name : String.Empty;

            RefreshQueue();
        }

        private void RefreshQueue()
        {
            IQueuePlugin plugin = PluginLoader.GetQueuePlugin();
            // Only the data source is assigned here; the grid binds when it asks for data or when
            // Rebind is called.
            List<FacultyQueueItem> queueItems = plugin.GetFacultyQueueItems(UserSession.Current.LoginUser);
            rgQueue.DataSource = queueItems;
        }

        protected void rgQueue_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            RefreshQueue();
        }

        protected void rgQueue_ItemDataBound(object sender, GridItemEventArgs e)
        {
            // Header, footer and other non-data items carry no FacultyQueueItem, so only data rows
            // are set up.
            if (e.Item is GridDataItem)
            {
                FacultyQueueItem queueData = (FacultyQueueItem)e.Item.DataItem;
                
                HyperLink hlCvDownload = (HyperLink)e.Item.FindControl("hlCvDownload");
                if (!String.IsNullOrEmpty(queueData.CvFileName))
                {
                    // The response object holds only the id, an owner with just the viewer's id,
                    // and the file name, which is what the file store is given to resolve the CV
                    // file info.
                    Response cvResponse = new Response();
                    cvResponse.Id = queueData.ResponseId.Value;
                    cvResponse.User = new User() { Id = loginUser.Id };
                    cvResponse.CvFileName = queueData.CvFileName;

                    IFileStore fileStore = PluginLoader.GetFileStorePlugin();
                    UploadedFileInfo fileInfo = fileStore.GetCurriculumVitaeFileInfo(cvResponse);

                    // A row that has a file name but any status other than Available is shown as
                    // still processing and gets no download URL.
                    if (queueData.CvStatus == CvStatus.Available)
                    {
                        hlCvDownload.NavigateUrl = fileInfo.Url;
                        hlCvDownload.CssClass = "cvLinkAvailable";
                        hlCvDownload.ToolTip = "CV Uploaded";
                    }
                    else
                    {
                        hlCvDownload.NavigateUrl = "";
                        hlCvDownload.CssClass = "cvLinkPending";
                        hlCvDownload.ToolTip = "CV Upload Still Processing";
                    }
                }
                else
                {
                    hlCvDownload.NavigateUrl = "";
                    hlCvDownload.CssClass = "cvLinkNone";
                    hlCvDownload.ToolTip = "CV Not Uploaded";
                }
                
                HyperLink hlViewLink = (HyperLink)e.Item.FindControl("hlViewLink");
                if (queueData.CanView)
                {
                    hlViewLink.Text = "View";
                    hlViewLink.NavigateUrl = String.Format("ViewResponse.aspx?responseId={0}", queueData.ResponseId);
                    // A completed response opens in popup mode in a new window, while any other
                    // status opens in the same window.
                    if (queueData.Status == "Completed")
                    {
                        hlViewLink.NavigateUrl = String.Format("ViewResponse.aspx?responseId={0}&mode=popup", queueData.ResponseId);
                        hlViewLink.Target = "_blank";
                    }
                }
                else
                {
                    hlViewLink.Visible = false;
                }

                HyperLink hlEditLink = (HyperLink)e.Item.FindControl("hlEditLink");
                if (queueData.CanEdit)
                {
                    hlEditLink.Text = "Edit";
                    hlEditLink.NavigateUrl = String.Format("EditResponse.aspx?responseId={0}", queueData.ResponseId);
                }
                else
                {
                    hlEditLink.Visible = false;
                }

                LinkButton lbRecallLink = (LinkButton)e.Item.FindControl("lbRecallLink");
                if (queueData.CanRecall)
                {
                    lbRecallLink.Text = "Recall";
                    // The response id is stored as text in CommandArgument so that
                    // recallLink_Click can read it back when this row's button is clicked.
                    lbRecallLink.CommandArgument = queueData.ResponseId.ToString();
                }
                else
                {
                    lbRecallLink.Visible = false;
                }
            }
        }

        protected void recallLink_Click(object sender, EventArgs e)
        {
            LinkButton clickedLink = (LinkButton)sender;
            // This reads back the id that rgQueue_ItemDataBound wrote for the clicked row.
            int? parsedResponseId = clickedLink.CommandArgument.ToNullableInt();
            IWorkflowPlugin workflowPlugin = PluginLoader.GetWorkflowPlugin();
            ResponseRepository responseRepository = new ResponseRepository();
            Response selectedResponse = responseRepository.GetById(parsedResponseId.Value);
            workflowPlugin.Recall(selectedResponse, UserSession.Current.LoginUser);

            // The data source is fetched again before Rebind so the grid shows the queue as it is
            // after the recall.
            RefreshQueue();
            rgQueue.Rebind();
        }
    }
}
