/*
 * Repository for FormFieldBase entities that adds only constructors; the second hands an existing
 * ISession to the base class instead of relying on the parameterless base constructor.
 */
using NHibernate;
using NHibernate.Criterion;
using SelfEvaluation.Domain.Entities;
using SelfEvaluation.Domain.Entities.FormObjects;

namespace SelfEvaluation.Domain.Repositories
{
    public class FormFieldRepository : NHiberanteRepository<FormFieldBase>
    {
        public FormFieldRepository()
        {
        }

        public FormFieldRepository(ISession session) : base(session)
        {
        }
    }
}
