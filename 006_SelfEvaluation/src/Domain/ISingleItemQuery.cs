/*
 * Declares a query that returns one item from a SqlCommand.
 */
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain {
    public interface ISingleItemQuery<T> {
        T Execute(SqlCommand command);
    }
}
