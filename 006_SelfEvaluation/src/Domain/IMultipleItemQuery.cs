/*
 * Declares a query that returns a list of items from a SqlCommand.
 */
using System.Collections.Generic;
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain {
    public interface IMultipleItemQuery<T> {
        List<T> Execute(SqlCommand command);
    }
}
