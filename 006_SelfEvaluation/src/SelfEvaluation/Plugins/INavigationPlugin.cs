/*
 * Declares how the start page for a given user is chosen.
 */
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Plugins {
    public interface INavigationPlugin {
        string GetStartPage(User user);
    }
}
