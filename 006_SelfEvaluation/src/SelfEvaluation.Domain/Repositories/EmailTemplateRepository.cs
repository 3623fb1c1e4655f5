/*
 * Looks up email templates by their Key through the base repository's Session.
 */
using NHibernate;
using NHibernate.Criterion;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Repositories
{
    public class EmailTemplateRespository : NHiberanteRepository<EmailTemplate>
    {
        public EmailTemplate GetByKey(string key)
        {
            // UniqueResult gives null for an unknown key and throws if two templates share it.
            EmailTemplate item = Session.CreateCriteria<EmailTemplate>().Add(
                    Restrictions.Eq("Key", key)).UniqueResult<EmailTemplate>();

            return item;
        }
    }
}
