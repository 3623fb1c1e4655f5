/*
 * Declares checks for current authentication, a login and password pair, and a user's
 * configuration.
 */
using System.Web;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Plugins {
    public interface IAuthenticationPlugin {
        bool IsAuthenticated();
        bool IsValidUser(string login, string password);
        bool HasValidConfiguration(User user);
    }
}
