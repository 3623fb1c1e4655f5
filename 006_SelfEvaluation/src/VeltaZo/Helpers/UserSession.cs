/*
 * Keeps one UserSession per ASP.NET session and resolves the current user from login names stored
 * there. LoginUser looks the user up in UserRepository on each read, taking the AlterEgoLogin
 * entry over UserLogin when it is set; StartUsingAlterEgo and StopUsingAlterEgo set and clear that
 * entry, so later reads switch user. All members need a current HTTP context with session state.
 */
namespace SelfEvaluation.Helpers;

using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;
using System.Web;

public class UserSession
{
    /// <summary>
    /// The private constructor leaves Current as the only way to get an instance.
    /// </summary>
    private UserSession() { }

    public static UserSession Current
    {
        get
        {
            var session = (UserSession)HttpContext.Current.Session["UserSession"];

            if (session == null)
            {
                session = new UserSession();
                HttpContext.Current.Session["UserSession"] = session;
            }

            return session;
        }
    }

    public User LoginUser
    {
        get
        {
            User user = null;

            // preferentially use the alterego if we're using it, otherwise use the actual loggged in user
            var alterEgoLogin = (string)HttpContext.Current.Session["AlterEgoLogin"];
            var userLogin = string.Empty;
            if (string.IsNullOrEmpty(alterEgoLogin))
            {
                userLogin = (string)HttpContext.Current.Session["UserLogin"];
            }
            else
            {
                userLogin = alterEgoLogin;
            }

            if (!string.IsNullOrEmpty(userLogin))
            {
                var userRepo = new UserRepository();
                user = userRepo.GetByLogin(userLogin);
            }

            return user;
        }
    }

    public bool IsUsingAlterEgo
    {
        get
        {
            var alterEgoLogin = (string)HttpContext.Current.Session["AlterEgoLogin"];
            if (!string.IsNullOrEmpty(alterEgoLogin))
            {
                return true;
            }

            return false;
        }
    }

    public void StartUsingAlterEgo()
    {
        // only switch over to the alterego if this user actually IS one
        var user = this.LoginUser;
        // If LoginUser is null this throws. If an alter ego is already active, LoginUser is that
        // alter ego, so its own AlterEgo is the one followed.
        if (user.AlterEgo != null)
        {
            var userRepo = new UserRepository();
            var alterEgo = userRepo.GetById(user.AlterEgo.Id);

            HttpContext.Current.Session["AlterEgoLogin"] = alterEgo.Login;
        }
    }

    public void StopUsingAlterEgo()
    {
        HttpContext.Current.Session["AlterEgoLogin"] = null;
    }
}
