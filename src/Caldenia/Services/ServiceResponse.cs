/*
 * The base reply carries a success flag, an error code and an error message. The login and
 * authorize replies add a session token, read from different JSON names. PopulateObject fills this
 * instance by JsonProperty names, so properties missing from the reply keep their defaults.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Caldenia.Services {
    public class ServiceResponse
    {
        [JsonProperty("success")]
        public bool IsSuccess { get; set; }

        [JsonProperty("error_code")]
        public string ErrorCode { get; set; }

        [JsonProperty("error_message")]
        public string ErrorMessage { get; set; }

        public virtual void PopulateObject(JObject jobject) {
            JsonSerializer.CreateDefault().Populate(jobject.CreateReader(), this);
        }
    }

    public class LoginUserResponse : ServiceResponse
    {
        [JsonProperty("session_token")]
        public string SessionToken { get; set; }
    }

    public class AuthorizeResponse : ServiceResponse
    {
        [JsonProperty("token")]
        public string SessionToken { get; set; }
    }
}
