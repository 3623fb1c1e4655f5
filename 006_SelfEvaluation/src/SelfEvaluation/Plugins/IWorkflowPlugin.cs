/*
 * Declares how a response moves through its workflow: recall, reopen, and moves to a given, next
 * or previous step. It also declares the button text and the candidate users for the next and
 * previous steps.
 */
using System.Collections.Generic;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Plugins {
    public interface IWorkflowPlugin {
        void Recall(Response response, User user);
        void Reopen(Response response, User user);
        void MoveToStep(Response response, User fromUser, User toUser);
        void MoveToNextStep(Response response, User user);
        void MoveToPreviousStep(Response response, User fromUser, User toUser);
        string GetNextStepButtonText(Response response, User user);
        string GetPreviousStepButtonText(Response response, User user);
        List<LookupListItem<User>> GetNextStepUsers(Response response, User user);
        List<LookupListItem<User>> GetPreviousStepUsers(Response response, User user);
    }
}
