/*
 * A Web Forms log-in page. OnInit handles log-out, an already signed-in session and a development
 * auto-login. The button checks the credentials through the authentication plug-in and then looks
 * the user up by login. SignIn fills the session and redirects. Response.Redirect with one
 * argument ends the response, so each redirect stops the rest of the method.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelfEvaluation.Domain.Repositories;
using SelfEvaluation.Helpers;
using SelfEvaluation.Plugins;

namespace SelfEvaluation
{
    /// <summary>
    /// Signs a user in through the authentication plug-in: Session["UserLogin"] holds the login the pages read
    /// through UserSession; the navigation plug-in names the start page.
    /// </summary>
    public class Login : Page
    {
        protected TextBox tbLogin;
        protected TextBox tbPassword;
        protected Button btnLogin;
        protected Panel pnlError;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The error panel starts hidden on every request, postbacks included, and only a
            // failed log-in shows it.
            pnlError.Visible = false;

            if (Request.QueryString["logout"] == "true")
            {
                // Clears the session and leaves the form shown, skipping the signed-in and
                // auto-login checks.
                Session.Clear();
                return;
            }

            // a session that holds a user already (as after impersonating one) goes on to his start page
            var signedIn = UserSession.Current.LoginUser;
            if (!IsPostBack && signedIn != null)
            {
                Response.Redirect(PluginLoader.GetNavigationPlugin().GetStartPage(signedIn));
            }

            var autoLoginUserId = EnvironmentHelper.AutoLoginUserId();
            // Auto-login needs a configured user id and the Development runtime environment, and
            // runs only on the first load.
            if (!IsPostBack && autoLoginUserId.HasValue && EnvironmentHelper.CurrentRuntimeEnvironment() == RuntimeEnvironment.Development)
            {
                var user = new UserRepository().GetById(autoLoginUserId.Value);
                if (user != null)
                {
                    SignIn(user);
                }
            }
        }

        protected void btnLogin_Click(object sender, EventArgs e)
        {
            var authentication = PluginLoader.GetAuthenticationPlugin();
            var login = tbLogin.Text.Trim();
            // The repository is asked only when the plug-in accepts the credentials, so a refusal
            // and an unknown login show the same error.
            var user = authentication.IsValidUser(login, tbPassword.Text) ? new UserRepository().GetByLogin(login) : null;
            if (user == null)
            {
                pnlError.Visible = true;
                return;
            }

            SignIn(user);
        }

        private void SignIn(Domain.Entities.User user)
        {
            // A user the plug-in finds misconfigured is sent to the error page before any session
            // value is set.
            if (!PluginLoader.GetAuthenticationPlugin().HasValidConfiguration(user))
            {
                Response.Redirect("~/Error.aspx?errorKey=userConfigError");
            }

            Session["UserLogin"] = user.Login;
            Session["Username"] = user.Login;
            // Clears any earlier alter ego so the new session acts as the signed-in user.
            Session["AlterEgoLogin"] = null;

            var redirect = Request.QueryString["redirect"];
            // Only a path on this site is taken: "/Pages/X.aspx" is followed, while "//host" and
            // "/\host" fall through to the start page.
            if (!string.IsNullOrEmpty(redirect) && redirect.StartsWith("/") && !redirect.StartsWith("//") && !redirect.StartsWith("/\\"))
            {
                Response.Redirect(redirect);
            }

            Response.Redirect(PluginLoader.GetNavigationPlugin().GetStartPage(user));
        }
    }
}
