/*
 * Expired access token with its refresh token, in camelCase JSON names.
 */
using Newtonsoft.Json;

namespace SOLVATIA.Common.Dto
{
    public class RefreshRequestDto
    {
        [JsonProperty(PropertyName = "accessToken")]
        public string AccessToken { get; set; }

        [JsonProperty(PropertyName = "refreshToken")]
        public string RefreshToken { get; set; }
    }
}
