/*
 * Declares a query that reads one entity through a SqlCommand.
 */
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Queries {
    public interface ISingleEntityQuery<T> {
        T Execute(SqlCommand command);
    }
}
