using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.Data.SqlClient;

namespace FenvoRo.Models
{
    public static partial class TokenManager
    {
        /// <summary>
        /// The app's token of the current plain (System.Web) request, as DecodeToken reads it from a Web API request; a request
        /// without a token that the site signed and still keeps for its user gives a token naming no user ("").
        /// </summary>
        public static JwtSecurityToken DecodeTokenPlainUsername(SqlConnection connection)
        {
            var request = new System.Net.Http.HttpRequestMessage();
            string authorization = HttpContext.Current?.Request.Headers["Authorization"];
            if (!string.IsNullOrEmpty(authorization))
                request.Headers.TryAddWithoutValidation("Authorization", authorization);
            try
            {
                return DecodeToken(connection, request);
            }
            catch (System.Web.Http.HttpResponseException)
            {
                return new JwtSecurityToken(claims: new[] { new Claim("name", "") });
            }
        }
    }
}
