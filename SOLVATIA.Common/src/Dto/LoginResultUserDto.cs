/*
 * User part of a login response, holding its id and username.
 */
using Newtonsoft.Json;

namespace SOLVATIA.Common.Dto
{
    public class LoginResultUserDto
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "username")]
        public string Username { get; set; }
    }
}
