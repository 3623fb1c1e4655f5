/*
 * Admin landing page that admits only System Administrator and Faculty Administrator users and
 * shows section links according to the user's type. OnInit stores the logged-in user in a field
 * that OnLoad reads afterwards. A missing user is sent to login, and any other user type is sent
 * to the permission error page.
 */
using SelfEvaluation.Configuration;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;
using System;

namespace SelfEvaluation.Admin
{
    public partial class Home : System.Web.UI.Page
    {
        private Domain.Entities.User currentUser = null;

        protected override void OnInit(EventArgs e)
        {            
            currentUser = UserSession.Current.LoginUser;
            if (currentUser == null)
            {
                Response.Redirect(String.Format("~/Login.aspx?redirect={0}", Request.Url.PathAndQuery));
            }

            // The one-argument Response.Redirect ends the response, so this check is reached only
            // with a logged-in user.
            if (currentUser.UserType != "System Administrator" && currentUser.UserType != "Faculty Administrator")
            {
                Response.Redirect("~/Error.aspx?errorKey=permissionError");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            var administratorAssignmentRepo = new AdministratorAssignmentRepository();

            var adminAssignments = administratorAssignmentRepo.GetForUser(currentUser.Id);

            // System administrators see every section and the system-wide queue. The else branch
            // covers Faculty Administrator, the only other type that gets past OnInit. That user
            // gets the delegate queue and no evaluations section, and phDepartments keeps whatever
            // visibility the markup gives it.
            if (currentUser.UserType == "System Administrator")
            {
                phDepartments.Visible = true;
                phUsers.Visible = true;
                phEvaluations.Visible = true;
                phEvaluationQueue.Visible = true;
                hlEvaluationQueue.NavigateUrl = "~/SystemQueue.aspx";
                phReminders.Visible = true;
                phReports.Visible = true;
            }
            else
            {
                phUsers.Visible = true;
                phEvaluations.Visible = false;
                phEvaluationQueue.Visible = true;
                hlEvaluationQueue.NavigateUrl = "~/DelegateQueue.aspx";
                phReminders.Visible = true;
                phReports.Visible = true;
            }

            
        }
    }
}
