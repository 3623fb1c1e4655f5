/*
 * Reads user details from a parsed JWT's payload: the name and login claims, the sliId claim as an
 * integer, and the audience values as user types.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Web;
using ELDANOR.Common;
using ELDANOR;

namespace FenvoRo
{
    internal static class JwtTokenHelper
    {
        public static string GetUsername(this JwtSecurityToken token)
        {
            // If the name claim is missing, the payload dictionary indexer throws
            // KeyNotFoundException.
            return token.Payload["name"].ToString();
        }

        public static string GetLogin(this JwtSecurityToken token)
        {
            if (token.Payload.ContainsKey("login"))
            {
                return token.Payload["login"].ToString();
            }
            return "";
        }

        public static int GetSLI_ID(this JwtSecurityToken token)
        {
            if (token.Payload.ContainsKey("sliId"))
            {
                // The claim must hold integer text, or int.Parse throws.
                return int.Parse(token.Payload["sliId"].ToString());
            }
            else
            {
                throw new UMSException(UMSExceptionCode.JWTSLIIDNotExist);
            }
        }

        public static System.Collections.Generic.List<UserTypes> GetUserTypes(this JwtSecurityToken token)
        {
            var Result = new System.Collections.Generic.List<UserTypes>();
            foreach (var User in token.Payload.Aud)
            {
                // Each audience string is read as a number; for example, audiences "1" and "3"
                // become (UserTypes)1 and (UserTypes)3.
                Result.Add((UserTypes)System.Convert.ToInt32(User));
            }

            return Result;
        }

    }
}
