/*
 * Issues and reads the HMAC-SHA256 JSON web tokens of the absence apps. GenerateToken always
 * writes the username, domain and accesslevel claims and then any extra claims. Every reading
 * method calls ReadToken, which finds the token in the request headers and checks its signature
 * and lifetime, so each call validates the token again. The signing key is drawn at random once
 * per process, so a token made before a restart, or by another process, fails the check and gets a
 * 401.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text.Json;
using System.Web.Http;
using ELDANOR.Data.Models;
using Microsoft.IdentityModel.Tokens;

namespace FenvoRo
{
    /// <summary>
    /// The token the site's pages hand the absence and consent apps (localStorage) and the apps send back
    /// to the site's Web API: who the user is, the access level, the claims the page adds (UserVariables).
    /// </summary>
    public static class AbsenceTokenManager
    {
        public class AbsenceLoginInfo
        {
            public string Username { get; set; }
            public string Domain { get; set; }
            public int AccessLevel { get; set; }
        }

        // Signs the tokens of this run of the site; a token is only good on the site that made it.
        private static readonly SymmetricSecurityKey signingKey = CreateKey();

        /// <summary>
        /// Makes a 32-byte (256-bit) key from the cryptographic random generator, which matches the
        /// size of the HMAC-SHA256 hash the tokens are signed with.
        /// </summary>
        private static SymmetricSecurityKey CreateKey()
        {
            byte[] key = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(key);
            }
            return new SymmetricSecurityKey(key);
        }

        /// <summary>
        /// The url is written as both issuer and audience, but ReadToken does not check either one.
        /// Only notBefore and expires are enforced on reading.
        /// </summary>
        public static string GenerateToken(string username, string domain, int accessLevel, DateTime notBefore, DateTime expires, string url, IEnumerable<Claim> claims = null)
        {
            // A null username or domain is written as an empty string. This keeps the claim in the
            // token even when the value is missing.
            var tokenClaims = new List<Claim>
            {
                new Claim("username", username ?? ""),
                new Claim("domain", domain ?? ""),
                new Claim("accesslevel", accessLevel.ToString())
            };
            if (claims != null)
            {
                // Extra claims come after the three built-in ones. FindFirst returns the earliest
                // match, so an extra claim named "username" does not replace the built-in one.
                tokenClaims.AddRange(claims);
            }
            var token = new JwtSecurityToken(url, url, tokenClaims, notBefore, expires, new SigningCredentials(signingKey, SecurityAlgorithms.HmacSha256));
            return new JwtSecurityTokenHandler().WriteToken(token);
        }

        public static AbsenceLoginInfo GetAbsenceLoginInfo(HttpRequestMessage request)
        {
            var claims = ReadToken(request);
            return new AbsenceLoginInfo
            {
                Username = claims.FindFirst("username")?.Value,
                Domain = claims.FindFirst("domain")?.Value,
                AccessLevel = int.Parse(claims.FindFirst("accesslevel").Value)
            };
        }

        public static (UserVariables Variables, AbsenceLoginInfo LoginInfo) GetLoginVariables(HttpRequestMessage request)
        {
            var loginInfo = GetAbsenceLoginInfo(request);
            var serialized = ReadToken(request).FindFirst("UserVariables")?.Value;
            // With no UserVariables claim, the result holds only the name and domain. Otherwise
            // the claim must hold UserVariables as JSON, which System.Text.Json reads with
            // case-sensitive property names by default.
            var variables = serialized == null
                ? new UserVariables { UserName = loginInfo.Username, Domain = loginInfo.Domain }
                : JsonSerializer.Deserialize<UserVariables>(serialized);
            return (variables, loginInfo);
        }

        public static T GetLoginVariable<T>(HttpRequestMessage request, string Variable)
        {
            var value = ReadToken(request).FindFirst(Variable)?.Value;
            if (value == null)
            {
                return default(T);
            }
            // A string comes back as the raw claim text. Any other type is parsed from JSON, so
            // the claim "5" read as int gives 5. A missing claim gives default(T), such as null, 0
            // or false.
            if (typeof(T) == typeof(string))
            {
                return (T)(object)value;
            }
            return JsonSerializer.Deserialize<T>(value);
        }

        /// <summary>
        /// The claims of the request's token (header Ums-Token, else Authorization with or without "Bearer ");
        /// a request without a token, or with one this site did not sign or that has expired, is refused (401).
        /// </summary>
        private static ClaimsPrincipal ReadToken(HttpRequestMessage request)
        {
            string token = null;
            // The Ums-Token header comes first. Authorization is read only when Ums-Token is
            // absent or empty.
            if (request.Headers.TryGetValues("Ums-Token", out var umsToken))
            {
                token = umsToken.FirstOrDefault();
            }
            if (string.IsNullOrEmpty(token) && request.Headers.TryGetValues("Authorization", out var authorization))
            {
                token = authorization.FirstOrDefault();
                // The 7-character "Bearer " prefix is removed whatever its case, so "bearer abc"
                // becomes "abc". Any other scheme is left in place, and the token then fails
                // validation.
                if (token != null && token.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    token = token.Substring(7);
                }
            }
            if (string.IsNullOrEmpty(token))
            {
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            try
            {
                var parameters = new TokenValidationParameters
                {
                    IssuerSigningKey = signingKey,
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    ValidateLifetime = true
                };
                // MapInboundClaims = false keeps the claim names as written. Without it, the
                // handler could rename standard JWT claim types, and FindFirst("username") might
                // not find them.
                return new JwtSecurityTokenHandler { MapInboundClaims = false }.ValidateToken(token, parameters, out _);
            }
            catch (Exception ex) when (ex is SecurityTokenException || ex is ArgumentException)
            {
                // A bad signature or an expired token raises a SecurityTokenException. A malformed
                // token raises an ArgumentException. Both become 401, and any other exception
                // passes through unchanged.
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
        }
    }
}
