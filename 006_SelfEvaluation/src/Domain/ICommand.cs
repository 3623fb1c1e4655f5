/*
 * Declares a command that runs against a supplied SqlCommand.
 */
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain {
    public interface ICommand {
        void Execute(SqlCommand command);
    }
}
