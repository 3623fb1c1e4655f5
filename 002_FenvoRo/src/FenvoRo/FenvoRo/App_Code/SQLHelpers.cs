using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Threading;
using Microsoft.Data.SqlClient;

namespace FenvoRo
{
    public static class SqlHelper
    {
        public static SqlParameter[] AddArrayParameters<T>(this SqlCommand cmd, string paramNameRoot, IEnumerable<T> values,
            SqlDbType? dbType = null, int? size = null)
        {
            /* An array cannot be simply added as a parameter to a SqlCommand so we need to loop through things and add it manually. 
             * Each item in the array will end up being it's own SqlParameter so the return value for this must be used as part of the
             * IN statement in the CommandText.
             */
            var parameters = new List<SqlParameter>();
            var paramNames = new List<string>();
            var paramNbr = 1;
            foreach (var value in values)
            {
                var paramName = $"@{paramNameRoot}{Math.Min(Interlocked.Increment(ref paramNbr), paramNbr - 1)}";
                paramNames.Add(paramName);

                SqlParameter parameter = new SqlParameter(paramName, value);

                if (dbType != null)
                    parameter.SqlDbType = dbType.Value;
                if (size != null)
                    parameter.Size = size.Value;

                cmd.Parameters.Add(parameter);
                parameters.Add(parameter);
            }

            cmd.CommandText = cmd.CommandText.Replace("{" + paramNameRoot + "}", string.Join(",", paramNames));

            return parameters.ToArray();
        }
    }
}
