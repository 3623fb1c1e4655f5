/*
 * Declares a query that reads a list of entities through an NHibernate session.
 */
using NHibernate;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Queries {
    public interface IMultipleEntityQuery<T> {
        List<T> Execute(ISession session);
    }
}
