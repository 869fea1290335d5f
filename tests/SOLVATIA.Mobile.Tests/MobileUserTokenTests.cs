/*
 * Builds JWT-shaped access tokens from a fixed header and a chosen payload. It then checks how the
 * MobileUser extensions read them: expiry from the exp claim and the admin role from the role
 * claim.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using SOLVATIA.Common.Dto;
using SOLVATIA.Mobile.Extensions;
using SOLVATIA.Mobile.Models;
using Xunit;

namespace SOLVATIA.Mobile.Tests
{
    public class MobileUserTokenTests
    {
        private static string Base64Url(string json)
        {
            // The output is base64url, as JWT segments use: padding is dropped and '+' and '/'
            // become '-' and '_'.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static MobileUser UserWithToken(object payload)
        {
            // The third segment is fixed text, not a signature computed over the first two.
            var token = Base64Url("{\"alg\":\"HS256\",\"typ\":\"JWT\"}") + "." + Base64Url(JsonConvert.SerializeObject(payload)) + ".c2lnbmF0dXJl";
            return new MobileUser { Username = "+380501234567", AccessToken = token };
        }

        [Fact]
        public void TokenIsExpiredOnlyAfterItsExpTime()
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            Assert.True(UserWithToken(new { sub = "c1", exp = now - 60 }).IsTokenExpired());
            Assert.False(UserWithToken(new { sub = "c1", exp = now + 3600 }).IsTokenExpired());
            // A token that cannot be read as a JWT counts as expired.
            Assert.True(new MobileUser { AccessToken = "not-a-jwt" }.IsTokenExpired());
        }

        [Fact]
        public void AdminRoleIsReadFromTheRoleClaim()
        {
            var exp = DateTimeOffset.UtcNow.AddHours(1).ToUnixTimeSeconds();

            Assert.True(UserWithToken(new { exp, role = Role.Admin }).IsAdminRole());
            Assert.False(UserWithToken(new { exp, role = Role.User }).IsAdminRole());
            // With no role claim at all, the user is not an admin.
            Assert.False(UserWithToken(new { exp }).IsAdminRole());
        }
    }
}
