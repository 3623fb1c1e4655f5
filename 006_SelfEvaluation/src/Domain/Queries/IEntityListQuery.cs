/*
 * Declares a query that reads a list of entities through a SqlCommand.
 */
using Microsoft.Data.SqlClient;
using System.Collections.Generic;

namespace SelfEvaluation.Domain.Queries {
    public interface IEntityListQuery<T> {
        List<T> Execute(SqlCommand command);
    }
}
