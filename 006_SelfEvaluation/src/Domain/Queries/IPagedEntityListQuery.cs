/*
 * Declares a query that returns one page of entities, given a start row, page size and sort
 * column.
 */
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain.Queries {
    public interface IPagedEntityListQuery<T> {
        PagedList<T> Execute(SqlCommand command, int startRow, int pageSize, string sortColumn);
    }
}
