/*
 * NHibernate criteria lookups for Assessment entities by owning user, by response, or by both,
 * each running on the Session supplied by the NHiberanteRepository base.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Repositories
{
    public class AssessmentRepository : NHiberanteRepository<Assessment>
    {
        public List<Assessment> GetAssessmentsFromUser(int userId)
        {
            // DistinctRootEntity keeps each Assessment once even when the criteria produce
            // repeated rows for it.
            List<Assessment> assessments = Session.CreateCriteria<Assessment>().Add(
                Restrictions.Eq("User.Id", userId)).SetResultTransformer(NHibernate.Transform.Transformers.DistinctRootEntity).List<Assessment>().ToList();

            return assessments;
        }

        public Assessment GetAssessmentOfResponseFromUser(int responseId, int userId)
        {
            // UniqueResult returns null when nothing matches and throws if more than one
            // assessment remains after de-duplication; Response and User are loaded in the same
            // query through join fetches.
            var item = Session.CreateCriteria<Assessment>().Add(
                Restrictions.Eq("Response.Id", responseId)).Add(
                Restrictions.Eq("User.Id", userId)).SetFetchMode("Response", FetchMode.Join).SetFetchMode("User", FetchMode.Join).SetResultTransformer(NHibernate.Transform.Transformers.DistinctRootEntity).UniqueResult<Assessment>();

            return item;
        }

        public List<Assessment> GetAssessmentsOfResponse(int responseId)
        {
            // Same join fetches as above, but every assessment on the response is returned, one
            // per entity.
            var item = Session.CreateCriteria<Assessment>().Add(
                Restrictions.Eq("Response.Id", responseId)).SetFetchMode("Response", FetchMode.Join).SetFetchMode("User", FetchMode.Join).SetResultTransformer(NHibernate.Transform.Transformers.DistinctRootEntity).List<Assessment>().ToList();

            return item;
        }
    }
}
