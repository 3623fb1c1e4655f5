/*
 * Loads and deletes AdministratorAssignment rows for one user through the inherited NHibernate
 * Session. GetForUser reads through the Criteria API and joins in the related objects.
 * DeleteAllForUser skips the mappings and runs a native SQL DELETE.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate.Criterion;
using NHibernate.Transform;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Repositories
{
    public class AdministratorAssignmentRepository : NHiberanteRepository<AdministratorAssignment>
    {
        /// <summary>
        /// Department, Division, Subdivision and User are fetched in the same query, so reading
        /// them triggers no further select. DistinctRootEntity folds any repeated root rows from
        /// the joins into one object each.
        /// </summary>
        public List<AdministratorAssignment> GetForUser(int userId)
        {
            var administratorAssignments = Session.CreateCriteria<AdministratorAssignment>()
                .Add(Restrictions.Eq("User.Id", userId))
                .SetFetchMode("Department", NHibernate.FetchMode.Join)
                .SetFetchMode("Division", NHibernate.FetchMode.Join)
                .SetFetchMode("Subdivision", NHibernate.FetchMode.Join)
                .SetFetchMode("User", NHibernate.FetchMode.Join)
                .SetResultTransformer(Transformers.DistinctRootEntity)
                .List<AdministratorAssignment>()
                .ToList();

            return administratorAssignments ?? new List<AdministratorAssignment>();
        }

        public void DeleteAllForUser(int userId)
        {
            // The native DELETE runs straight against the table, so AdministratorAssignment
            // objects already loaded in the session are not removed from it. A user with no
            // assignments simply deletes nothing.
            Session.CreateSQLQuery("DELETE FROM [priraria].AdministratorAssignments WHERE UserId = :userId")
                .SetParameter("userId", userId)
                .UniqueResult();
        }
    }
}
