/*
 * Login response holding the token pair and the user, each mapped to a camelCase JSON name.
 */
using Newtonsoft.Json;

namespace SOLVATIA.Common.Dto
{
    public class LoginResultDto
    {
        [JsonProperty(PropertyName = "accessToken")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Sent back, together with the access token, through RefreshRequestDto.
        /// </summary>
        [JsonProperty(PropertyName = "refreshToken")]
        public string RefreshToken { get; set; }

        [JsonProperty(PropertyName = "user")]
        public LoginResultUserDto User { get; set; }
    }
}
