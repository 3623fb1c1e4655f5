/*
 * Declares the lookup of a user's privileges on one response.
 */
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Plugins {
    public interface IPrivilegeManager {
        ResponsePrivileges GetUserPrivilegesForResponse(User user, Response response);
    }
}
