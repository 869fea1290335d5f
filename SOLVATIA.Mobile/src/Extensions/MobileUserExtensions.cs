using SOLVATIA.Common.Dto;
using SOLVATIA.Mobile.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text;

namespace SOLVATIA.Mobile.Extensions
{
    /// <summary>
    /// Reads the claims of the user's access token, a JWT. The signature is not checked here; the
    /// backend checks it on every request.
    /// </summary>
    public static class MobileUserExtensions
    {
        private const string RoleClaim = "role";

        /// <summary>
        /// True when the token's exp time (seconds since 1970, UTC) has passed, or when there is
        /// no token or it has no readable exp.
        /// </summary>
        public static bool IsTokenExpired(this MobileUser user)
        {
            var exp = ReadPayload(user)?["exp"];
            if (exp == null || (exp.Type != JTokenType.Integer && exp.Type != JTokenType.Float))
            {
                return true;
            }

            var expiresAt = DateTimeOffset.FromUnixTimeSeconds(exp.Value<long>());
            return expiresAt <= DateTimeOffset.UtcNow;
        }

        /// <summary>
        /// True when the token's role claim, a single role or a list of roles, holds Role.Admin.
        /// </summary>
        public static bool IsAdminRole(this MobileUser user)
        {
            var role = ReadPayload(user)?[RoleClaim];
            if (role == null)
            {
                return false;
            }

            var roles = role.Type == JTokenType.Array ? role.Values<string>() : new[] { role.Value<string>() };
            return roles.Contains(Role.Admin);
        }

        /// <summary>
        /// The JSON of the token's middle part, or null when there is no token or it is not a JWT.
        /// </summary>
        private static JObject ReadPayload(MobileUser user)
        {
            var parts = user?.AccessToken?.Split('.');
            if (parts == null || parts.Length != 3)
            {
                return null;
            }

            try
            {
                // base64url: '-' and '_' stand for '+' and '/', and the '=' padding is left out.
                var base64 = parts[1].Replace('-', '+').Replace('_', '/');
                base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
                var json = Encoding.UTF8.GetString(Convert.FromBase64String(base64));
                return JObject.Parse(json);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
