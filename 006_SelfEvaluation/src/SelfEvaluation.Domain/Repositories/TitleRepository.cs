/*
 * Inherits all NHiberanteRepository operations for Title entities and adds nothing of its own.
 */
using NHibernate;
using NHibernate.Criterion;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Domain.Repositories
{
    public class TitleRespository : NHiberanteRepository<Title>
    {
    }
}
