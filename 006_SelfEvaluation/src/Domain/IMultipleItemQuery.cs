using System.Collections.Generic;
using System.Data.SqlClient;

namespace SelfEvaluation.Domain {
    public interface IMultipleItemQuery<T> {
        List<T> Execute(SqlCommand command);
    }
}
