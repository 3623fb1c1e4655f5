/*
 * Requires a method that returns audit data as a name-to-value dictionary.
 */
using System.Collections.Generic;
using System.Web;
using Microsoft.Data.SqlClient;

namespace SelfEvaluation.Domain {
    interface IAuditable {
        Dictionary<string, object> AuditData();
    }
}
