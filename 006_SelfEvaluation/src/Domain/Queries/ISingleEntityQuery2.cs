/*
 * Declares a query that reads one entity through an NHibernate session.
 */
namespace SelfEvaluation.Domain.Queries {
    public interface ISingleEntityQuery2<T> {
        T Execute(NHibernate.ISession session);
    }
}
