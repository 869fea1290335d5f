/*
 * Login credentials, mapped to the lowercase JSON names "username" and "password".
 */
using Newtonsoft.Json;

namespace SOLVATIA.Common.Dto
{
    public class LoginDto
    {
        [JsonProperty(PropertyName = "username")]
        public string Username { get; set; }

        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }
    }
}
