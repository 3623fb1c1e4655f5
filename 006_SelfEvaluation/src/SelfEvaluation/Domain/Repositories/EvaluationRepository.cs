/*
 * Looks up Evaluation entities by id, year, department and optional division through NHibernate
 * Criteria queries. Each query joins Department and Division so they come back filled in with the
 * evaluation. The single-evaluation and per-department lookups also pull in the FormObjects
 * collection. The two methods taking a nullable division id share one rule: null means the
 * evaluation must have no division at all.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using SelfEvaluation.Domain.Entities;
using NHibernate.Transform;

namespace SelfEvaluation.Domain.Repositories
{
    public class EvaluationRepository : NHiberanteRepository<Evaluation>
    {
        public EvaluationRepository() { }
        public EvaluationRepository(ISession session) : base(session) { }

        /// <summary>
        /// Overrides the base lookup to load Department, Division and the FormObjects collection in
        /// the same query. Returns null when no evaluation has this id.
        /// </summary>
        public override Evaluation GetById(int id)
        {
            return Session.CreateCriteria<Evaluation>()
                .Add(Restrictions.Eq("Id", id))
                .SetFetchMode("Department", NHibernate.FetchMode.Join)
                .SetFetchMode("Division", NHibernate.FetchMode.Join)
                .SetFetchMode("FormObjects", NHibernate.FetchMode.Join)
                .UniqueResult<Evaluation>();
        }

        /// <summary>
        /// The department alias is an inner join, so evaluations without a department are left out.
        /// Sorting is by department name ascending, then Year descending: within one department, a
        /// 2021 evaluation comes before its 2020 one.
        /// </summary>
        public override List<Evaluation> GetAll()
        {
            return Session.CreateCriteria(typeof(Evaluation))
                .CreateAlias("Department", "department")
                .AddOrder(new Order("department.Name", true))
                .AddOrder(new Order("Year", false))
                .SetFetchMode("Department", FetchMode.Join)
                .SetFetchMode("Division", FetchMode.Join)
                .List<Evaluation>()
                .ToList();
        }

        /// <summary>
        /// With divisionId null the query adds Division.Id IS NULL. So GetBy(2020, 5, null) returns
        /// department 5's department-level evaluation for 2020, never one of its division
        /// evaluations. Returns null when nothing matches, and UniqueResult throws if two different
        /// evaluations share year, department and division.
        /// </summary>
        public Evaluation GetBy(int year, int departmentId, int? divisionId)
        {
            var criteria = Session.CreateCriteria<Evaluation>()
                .Add(Restrictions.Eq("Year", year))
                .Add(Restrictions.Eq("Department.Id", departmentId));
            if (divisionId != null)
                criteria.Add(Restrictions.Eq("Division.Id", divisionId));
            else
                criteria.Add(Restrictions.IsNull("Division.Id"));

            return criteria.SetFetchMode("Department", FetchMode.Join)
                .SetFetchMode("Division", FetchMode.Join)
                .SetFetchMode("FormObjects", FetchMode.Join)
                .UniqueResult<Evaluation>();
        }

        /// <summary>
        /// Unlike the single and per-department lookups, this one does not join FormObjects;
        /// DistinctRootEntity drops repeated roots.
        /// </summary>
        public List<Evaluation> EvaluationsForYear(int year)
        {
            return Session.CreateCriteria<Evaluation>()
                .Add(Restrictions.Eq("Year", year))
                .SetFetchMode("Department", FetchMode.Join)
                .SetFetchMode("Division", FetchMode.Join)
                .SetResultTransformer(Transformers.DistinctRootEntity)
                .List<Evaluation>()
                .ToList();
        }

        /// <summary>
        /// No division condition is added, so this returns the department-level evaluations and
        /// those of every division in the department.
        /// </summary>
        public List<Evaluation> EvaluationsForDepartment(int departmentId)
        {
            return Session.CreateCriteria<Evaluation>()
                .Add(Restrictions.Eq("Department.Id", departmentId))
                .SetFetchMode("Department", FetchMode.Join)
                .SetFetchMode("Division", FetchMode.Join)
                .SetFetchMode("FormObjects", FetchMode.Join)
                .SetResultTransformer(Transformers.DistinctRootEntity)
                .List<Evaluation>()
                .ToList();
        }

        /// <summary>
        /// Follows the same division rule as GetBy but returns every year. DistinctRootEntity
        /// undoes the row repetition from the FormObjects join.
        /// </summary>
        public List<Evaluation> EvaluationsForDepartmentAndDivision(int departmentId, int? divisionId)
        {
            var criteria = Session.CreateCriteria<Evaluation>()
                .Add(Restrictions.Eq("Department.Id", departmentId));
            if (divisionId != null)
                criteria.Add(Restrictions.Eq("Division.Id", divisionId));
            else
                criteria.Add(Restrictions.IsNull("Division.Id"));

            return criteria.SetFetchMode("Department", FetchMode.Join)
                .SetFetchMode("Division", FetchMode.Join)
                .SetFetchMode("FormObjects", FetchMode.Join)
                .SetResultTransformer(Transformers.DistinctRootEntity)
                .List<Evaluation>()
                .ToList();
        }
    }
}
