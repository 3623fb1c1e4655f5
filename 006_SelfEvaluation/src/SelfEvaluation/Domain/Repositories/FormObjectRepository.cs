/*
 * Gives FormObjectBase entities the inherited repository operations, with an extra constructor
 * that hands a caller's ISession to the base class.
 */
using SelfEvaluation.Domain.Entities.FormObjects;
using NHibernate;

namespace SelfEvaluation.Domain.Repositories
{
    public class FormObjectRepository : NHiberanteRepository<FormObjectBase>
    {
        public FormObjectRepository() { }
        public FormObjectRepository(ISession session) : base(session) { }
    }
}
