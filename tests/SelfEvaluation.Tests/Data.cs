/*
 * Builds and saves the rows a test sets up: department, division, user, workflow steps, evaluation
 * and response. Each is saved through the NHibernate session the caller passes, so it is written
 * when that session is flushed. Names and logins get a counter suffix so tests sharing one
 * database stay apart. Response copies the user's department name, so the user must have a
 * department before a response is made for them.
 */
using System;
using NHibernate;
using SelfEvaluation.Domain.Entities;

// the site keeps one static unit of work, so the tests run one at a time
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SelfEvaluation.Tests
{
    // rows the tests need, saved through the site's mappings; logins are unique per call
    public static class Data
    {
        /// <summary>
        /// Last number handed out by Unique; it starts at 0, so the first call gives for example
        /// "u1".
        /// </summary>
        private static int next;

        public static string Unique(string prefix)
        {
            // The atomic increment keeps every suffix distinct even if two threads call at once:
            // "Dept" then "u" give "Dept1" and "u2".
            return prefix + System.Threading.Interlocked.Increment(ref next);
        }

        public static Department Department(ISession session)
        {
            var department = new Department { Name = Unique("Dept") };
            session.Save(department);
            return department;
        }

        public static Division Division(ISession session, Department department)
        {
            var division = new Division { Name = Unique("Div"), Department = department };
            session.Save(division);
            return division;
        }

        /// <summary>
        /// The division is optional; without one, PrimaryDivision stays null.
        /// </summary>
        public static User User(ISession session, string userType, Department department, Division division = null)
        {
            var user = new User
            {
                Login = Unique("u"), FirstName = "First", LastName = Unique("Last"), Email = "someone@example.org",
                UserType = userType, Department = department, PrimaryDivision = division, EvaluationRequired = "Yes", ReviewType = "Annual"
            };
            session.Save(user);
            return user;
        }

        // step 1 is the owner, then the reviewers in order
        public static void Workflow(ISession session, User owner, params User[] reviewers)
        {
            session.Save(new WorkflowStep { WorkflowUser = owner, StepUser = owner, Position = 1 });
            for (var i = 0; i < reviewers.Length; i++)
            {
                // Reviewer i gets position i + 2. With reviewers chief and chair, chief is at 2
                // and chair at 3.
                session.Save(new WorkflowStep { WorkflowUser = owner, StepUser = reviewers[i], Position = i + 2 });
            }
        }

        public static Evaluation Evaluation(ISession session, Department department, int year = 2026)
        {
            var evaluation = new Evaluation { Department = department, Year = year, ReviewType = "Annual", Status = "Active" };
            session.Save(evaluation);
            return evaluation;
        }

        public static Response Response(ISession session, Evaluation evaluation, User user, int position = 1, string status = "In Progress")
        {
            var response = new Response
            {
                Evaluation = evaluation, User = user, ResponseType = "Primary", Status = status, WorkflowPosition = position,
                WorkflowTask = position == 1 ? "Submit" : "Review", Department = user.Department.Name
            };
            session.Save(response);
            return response;
        }
    }
}
