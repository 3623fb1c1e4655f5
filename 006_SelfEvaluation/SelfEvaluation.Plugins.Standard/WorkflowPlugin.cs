/*
 * Each action picks a target step and passes it to Move, which sets position, task and status;
 * Record then closes open tasks, adds the new task and logs the action before one save in a unit
 * of work. Completion keeps the last position, which lets Reopen return the response to that
 * reviewer. Button texts and user lists come from the same sorted steps and current position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;

namespace SelfEvaluation.Plugins.Standard
{
    /// <summary>
    /// A response moves along the steps of its owner's workflow: step 1 is the owner (task Submit, or Revise when
    /// sent back), the later steps review it (task Review); moving past the last step completes it.
    /// </summary>
    public class WorkflowPlugin : IWorkflowPlugin
    {
        public void Recall(Response response, User user)
        {
            var steps = Workflow.Steps(response);
            var position = Workflow.Position(response);
            // Only the owner may recall, only before completion and only while the response sits
            // at the first reviewer step: with steps 1, 2 and 3, position 2 allows it and 3 does
            // not. With no step past 1 the minimum is 0, which a position of 1 or more never
            // equals.
            if (response.User.Id != user.Id || Workflow.IsCompleted(response) || position != steps.Where(s => s.Position > 1).Select(s => s.Position).DefaultIfEmpty(0).Min())
            {
                return;
            }

            // First throws when the workflow has no step 1.
            Move(response, user, steps.First(s => s.Position == 1), "Revise", "Recall");
        }

        public void Reopen(Response response, User user)
        {
            if (!Workflow.IsCompleted(response))
            {
                return;
            }

            // Completion leaves WorkflowPosition on the last step, so this finds that step and
            // sends the response back to it for review.
            var step = Workflow.Steps(response).FirstOrDefault(s => s.Position == Workflow.Position(response));
            Move(response, user, step, "Review", "Reopen");
        }

        public void MoveToStep(Response response, User fromUser, User toUser)
        {
            var step = Workflow.StepOf(Workflow.Steps(response), toUser);
            if (step == null)
            {
                throw new InvalidOperationException(toUser.DisplayName + " has no step in this workflow.");
            }

            // Any step, earlier or later, may be chosen; landing on step 1 gives the owner a
            // Revise task.
            Move(response, fromUser, step, step.Position == 1 ? "Revise" : "Review", "Move");
        }

        public void MoveToNextStep(Response response, User user)
        {
            var position = Workflow.Position(response);
            var next = Workflow.Steps(response).FirstOrDefault(s => s.Position > position);
            // With no later step the response is completed in place, its position kept, and Record
            // with a null task closes open tasks without opening one.
            if (next == null)
            {
                Workflow.Save(() =>
                {
                    response.Status = "Completed";
                    response.WorkflowTask = null;
                    Record(response, user, null, null, "Complete");
                    new ResponseRepository().Save(response);
                });
                return;
            }

            // Leaving step 1 is logged as "Submit", any later move as "Move Next".
            Move(response, user, next, "Review", position == 1 ? "Submit" : "Move Next");
        }

        public void MoveToPreviousStep(Response response, User fromUser, User toUser)
        {
            var step = Workflow.StepOf(Workflow.Steps(response), toUser);
            // The target must be strictly earlier than the current position; the same or a later
            // step throws.
            if (step == null || step.Position >= Workflow.Position(response))
            {
                throw new InvalidOperationException(toUser.DisplayName + " has no earlier step in this workflow.");
            }

            Move(response, fromUser, step, step.Position == 1 ? "Revise" : "Review", "Move Previous");
        }

        public string GetNextStepButtonText(Response response, User user)
        {
            var position = Workflow.Position(response);
            var next = Workflow.Steps(response).FirstOrDefault(s => s.Position > position);
            // Step 1 always reads "Submit", even with no later step, where MoveToNextStep
            // completes the response.
            if (position == 1)
            {
                return "Submit";
            }

            return next == null ? "Complete" : "Send to " + next.StepUser.DisplayName;
        }

        public string GetPreviousStepButtonText(Response response, User user)
        {
            var position = Workflow.Position(response);
            var previous = Workflow.Steps(response).LastOrDefault(s => s.Position < position);
            // The previous step is the highest position below the current one; at step 1 there is
            // none and the generic text is returned.
            return previous != null && previous.Position == 1 ? "Return to Faculty" : "Return to Previous Step";
        }

        public List<LookupListItem<User>> GetNextStepUsers(Response response, User user)
        {
            var position = Workflow.Position(response);
            var items = Workflow.Steps(response).Where(s => s.Position > position)
                .Select(s => new LookupListItem<User> { Text = s.StepUser.DisplayName, Value = s.StepUser }).ToList();
            if (items.Count > 0)
            {
                // Steps are in position order, so the first item is the immediate next step and is
                // preselected.
                items[0].IsDefault = true;
            }

            return items;
        }

        public List<LookupListItem<User>> GetPreviousStepUsers(Response response, User user)
        {
            var position = Workflow.Position(response);
            var items = Workflow.Steps(response).Where(s => s.Position < position)
                .Select(s => new LookupListItem<User> { Text = s.StepUser.DisplayName, Value = s.StepUser }).ToList();
            if (items.Count > 0)
            {
                // The last earlier step is the one just before the current position, so it is
                // preselected.
                items[items.Count - 1].IsDefault = true;
            }

            return items;
        }

        private static void Move(Response response, User fromUser, WorkflowStep step, string task, string action)
        {
            Workflow.Save(() =>
            {
                // Setting "In Progress" also undoes a completion when reopening.
                response.WorkflowPosition = step.Position;
                response.WorkflowTask = task;
                response.Status = "In Progress";
                // Record changes the response's task and action lists before the save, inside the
                // same unit of work.
                Record(response, fromUser, step.StepUser, task, action);
                new ResponseRepository().Save(response);
            });
        }

        // closes the open task, opens the next one for the user the response goes to, and logs the action
        private static void Record(Response response, User fromUser, User toUser, string task, string action)
        {
            // One timestamp, so the closed tasks' CompletedOn equals the new task's CreatedOn and
            // the action's Timestamp.
            var now = DateTime.Now;
            response.WorkflowTasks = response.WorkflowTasks ?? new List<WorkflowTask>();
            response.WorkflowActions = response.WorkflowActions ?? new List<WorkflowAction>();

            foreach (var open in response.WorkflowTasks.Where(t => t.CompletedOn == null))
            {
                open.CompletedOn = now;
            }

            if (task != null)
            {
                response.WorkflowTasks.Add(new WorkflowTask { Task = task, CreatedOn = now, Response = response, FromUser = fromUser, ToUser = toUser });
            }

            response.WorkflowActions.Add(new WorkflowAction { Action = action, Timestamp = now, Response = response, ActingUser = fromUser, TargetUser = toUser });
        }
    }
}
