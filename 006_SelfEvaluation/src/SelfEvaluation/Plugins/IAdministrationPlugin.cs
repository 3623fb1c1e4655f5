/*
 * Declares the administration operations a plugin supplies: finding possible superiors, rebuilding
 * workflows and syncing responses after a user changes, keeping and sending reminder templates for
 * submitters and reviewers, and building report rows. The rebuild and reassign operations take
 * both the user making the change and the user being changed.
 */
using System.Collections.Generic;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.ValueTypes;

namespace SelfEvaluation.Plugins {
    public interface IAdministrationPlugin {
        /// <summary>
        /// All four ids are nullable, so a caller may pass null for any of them.
        /// </summary>
        List<User> GetPossibleSuperiors(int? departmentId, int? divisionId, int? subdivisionId, int? userId);
        void RebuildWorkflowsForUser(User userMakingChange, User userBeingChanged);
        void RebuildWorkflowsForSubordinates(User userMakingChange, User userBeingChanged);
        /// <summary>
        /// The previous primary delegate id is nullable, so null can be passed when there is no
        /// previous id.
        /// </summary>
        void ReassignWorkflowTasksOnPrimaryDelegateChange(User userMakingChange, User userBeingChanged, int? previousPrimaryDelegateId);
        void SyncResponsesForUser(User user);
        string GetReminderToSubmittersTemplate();
        void SaveReminderToSubmittersTemplate(string bodyTemplateText);
        List<SendEmailResult> SendReminderToSubmitters(User user, int? departmentId, int? divisionId, int? subdivisionId, string bodyTemplate);
        string GetReminderToReviewersTemplate();
        void SaveReminderToReviewersTemplate(string bodyTemplateText);
        List<SendEmailResult> SendReminderToReviewers(User user, int? departmentId, int? divisionId, int? subdivisionId, string bodyTemplate);
        List<LookupListItem<int>> GetReportYearFilterValues(User user);
        List<UserCountReportItem> GetUserCountReportItems(User user, int? departmentId, int? divisionId, int? subdividionId, bool excludeSecondary, string reviewType);
        List<WorkflowProgressReportItem> GetWorkflowProgressReportItems(User user, int? departmentId, int? divisionId, int? subdividionId, string reviewType, bool excludeSecondary, int year);
        /// <summary>
        /// Here and in the next method the department id is required, while the other reports
        /// accept null for it.
        /// </summary>
        List<CustomReportItem> GetCustomReportItems(User user, int departmentId, int? divisionId, int? subdivisionId, bool excludeSecondary, List<CustomReportQueryExpression> expressions);
        List<QuantifiableQuestionsReportItem> GetQuantifiableQuestionsReportItems(User user, int departmentId, int? divisionId, int? subdivisionId, bool excludeSecondary, List<int> questionIds);
    }
}
