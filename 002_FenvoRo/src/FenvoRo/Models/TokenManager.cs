using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Web.Http;
using Microsoft.Data.SqlClient;
using Microsoft.IdentityModel.Tokens;
using ELDANOR.Common;
using ELDANOR.Data.Controllers;

namespace FenvoRo.Models
{
    /// <summary>
    /// The token the mobile app logs in with and sends back in each call (Authorization: Bearer): a JWT signed with the site's
    /// key naming the user ("name"), the log-in ("login"), the SLI id ("sliId") and the user types (the audiences); a token is
    /// good while it is stored for the user's device in AppTokens (log-out deletes it).
    /// </summary>
    public static partial class TokenManager
    {
        /// <summary>How long an app stays logged in.</summary>
        public static readonly TimeSpan Lifetime = TimeSpan.FromDays(365);

        private const string Issuer = "UMS";

        // The signing key: the site's login salt when it has one, else a key of this run of the site.
        private static SymmetricSecurityKey signingKey;

        private static SymmetricSecurityKey SigningKey
        {
            get
            {
                if (signingKey == null)
                {
                    byte[] salt = Global_asax.userManagement?.LoginSaltBytes;
                    byte[] key = new byte[32];
                    if (salt != null && salt.Length > 0)
                    {
                        using (var sha = SHA256.Create()) key = sha.ComputeHash(salt);
                    }
                    else
                    {
                        using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(key);
                    }
                    signingKey = new SymmetricSecurityKey(key);
                }
                return signingKey;
            }
        }

        public static string CreateAppToken(SqlConnection connection, string username, string login, string deviceId, string deviceName, PhoneTypeClass phoneType, int sliId, List<int> userTypes, HttpRequestMessage request)
        {
            var claims = new List<Claim> { new Claim("name", username), new Claim("login", login ?? username), new Claim("sliId", sliId.ToString()) };
            claims.AddRange(userTypes.Select(x => new Claim(JwtRegisteredClaimNames.Aud, x.ToString())));
            DateTime expires = DateTime.UtcNow.Add(Lifetime);
            var token = new JwtSecurityToken(Issuer, null, claims, DateTime.UtcNow, expires, new SigningCredentials(SigningKey, SecurityAlgorithms.HmacSha256));
            string tokenString = new JwtSecurityTokenHandler().WriteToken(token);
            AppToken.SaveAccessToken(connection, username, tokenString, deviceId, deviceName, expires, (int)phoneType, Controllers.ControllerBase.GetAppVersion(request));
            return tokenString;
        }

        public static string GetTokenFromRequestHeader(HttpRequestMessage request)
        {
            var authorization = request.Headers.Authorization;
            if (authorization == null || !string.Equals(authorization.Scheme, "Bearer", StringComparison.OrdinalIgnoreCase) || string.IsNullOrWhiteSpace(authorization.Parameter))
            {
                throw Refuse(HttpStatusCode.Unauthorized, "No token");
            }
            return authorization.Parameter;
        }

        /// <summary>The token of the request, when it is signed by the site, not expired and still stored for its user; else the request is refused (401).</summary>
        public static JwtSecurityToken DecodeToken(SqlConnection connection, HttpRequestMessage request, string requiredRole = null)
        {
            string tokenString = GetTokenFromRequestHeader(request);
            JwtSecurityToken token;
            try
            {
                new JwtSecurityTokenHandler().ValidateToken(tokenString, new TokenValidationParameters
                {
                    ValidIssuer = Issuer,
                    ValidateAudience = false,
                    IssuerSigningKey = SigningKey,
                    ClockSkew = TimeSpan.FromMinutes(1)
                }, out SecurityToken validated);
                token = (JwtSecurityToken)validated;
            }
            catch (Exception e) when (e is SecurityTokenException || e is ArgumentException)
            {
                throw Refuse(HttpStatusCode.Unauthorized, "Invalid token");
            }
            if (!AppToken.CheckIfTokenExist(connection, tokenString, token.GetUsername()))
            {
                throw Refuse(HttpStatusCode.Unauthorized, "Token does not exist");
            }
            return token;
        }

        public static void DeleteToken(SqlConnection connection, HttpRequestMessage request)
        {
            var token = DecodeToken(connection, request);
            AppToken.DeleteAccessToken(connection, GetTokenFromRequestHeader(request), token.GetUsername());
        }

        public static void DeleteAllTokenForUser(SqlConnection connection, string username)
        {
            AppToken.DeleteAllTokensForUser(connection, username);
        }

        public static List<UserTypes> GetUserTypes(JwtSecurityToken token) => token.GetUserTypes();

        /// <summary>Lets an employee's token on; any other is refused (403).</summary>
        public static bool AllowEmployee(JwtSecurityToken token)
        {
            if (!GetUserTypes(token).Contains(UserTypes.Employee))
            {
                throw Refuse(HttpStatusCode.Forbidden, "Employees only");
            }
            return true;
        }

        private static HttpResponseException Refuse(HttpStatusCode status, string reason) =>
            new HttpResponseException(new HttpResponseMessage(status) { ReasonPhrase = reason, Content = new StringContent(reason) });
    }
}
