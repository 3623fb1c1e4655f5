using System.Collections.Generic;
using System.Web;
using System.Data.SqlClient;

namespace SelfEvaluation.Domain {
    interface IAuditable {
        Dictionary<string, object> AuditData();
    }
}
