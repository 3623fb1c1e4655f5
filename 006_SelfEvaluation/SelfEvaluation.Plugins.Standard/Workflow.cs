/*
 * Helpers shared by the workflow plug-in: each call reloads the owner's steps sorted by Position,
 * a response with no position counts as step 1, and saves run inside a unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelfEvaluation.Domain;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Repositories;

namespace SelfEvaluation.Plugins.Standard
{
    // what the plug-ins share: the ordered steps of a response's workflow, and saving inside a unit of work
    internal static class Workflow
    {
        public static List<WorkflowStep> Steps(Response response)
        {
            // Steps are looked up by the response owner's id, not the acting user's, and a null
            // response type reads the "Primary" workflow.
            return new WorkflowStepRepository()
                .GetWorkflowStepsForResponse(response.User.Id, response.ResponseType ?? "Primary")
                .OrderBy(s => s.Position)
                .ToList();
        }

        public static int Position(Response response)
        {
            return response.WorkflowPosition ?? 1;
        }

        public static WorkflowStep StepOf(List<WorkflowStep> steps, User user)
        {
            // A null user gives null, and steps lacking a StepUser never match.
            return user == null ? null : steps.FirstOrDefault(s => s.StepUser != null && s.StepUser.Id == user.Id);
        }

        public static bool IsCompleted(Response response)
        {
            return response.Status == "Completed";
        }

        public static void Save(Action work)
        {
            // Inside an outer unit of work the work joins it and that unit commits; otherwise a
            // new one is committed after the work, and a throw skips the Commit.
            if (UnitOfWork.Current != null)
            {
                work();
                return;
            }

            using (var unitOfWork = UnitOfWork.Start())
            {
                work();
                unitOfWork.Commit();
            }
        }

        // the units a faculty administrator is assigned to cover the user
        public static bool AdministersUser(User administrator, User user)
        {
            if (administrator.UserType != "Faculty Administrator" || user.Department == null)
            {
                return false;
            }

            // A null Division or Subdivision matches any: an assignment for department 4 and
            // division 7 covers a department-4 user in primary division 7, whatever the
            // subdivision.
            return new AdministratorAssignmentRepository().GetForUser(administrator.Id).Any(a =>
                a.Department != null && a.Department.Id == user.Department.Id
                && (a.Division == null || (user.PrimaryDivision != null && a.Division.Id == user.PrimaryDivision.Id))
                && (a.Subdivision == null || (user.PrimarySubdivision != null && a.Subdivision.Id == user.PrimarySubdivision.Id)));
        }
    }
}
