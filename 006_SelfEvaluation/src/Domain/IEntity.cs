/*
 * Declares saving and deleting an entity through a supplied SqlCommand.
 */
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain {
    public interface IEntity {
        void Save(SqlCommand command);
        void Delete(SqlCommand command);
    }
}
