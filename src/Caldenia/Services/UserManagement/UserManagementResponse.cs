/*
 * Models for user-management replies and the account and data objects inside them. Account types
 * map camelCase JSON keys onto properties. Data holds timestamps and a version, and its three
 * subclasses differ only in which key carries the free-form JObject payload. Response classes
 * override PopulateObject and run the base population first. They then convert their own key into
 * a model or a raw JObject, only when the key is present.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Caldenia.Services.UserManagement {
    /// <summary>
    /// Filled from the object under facebookInfo when a UserAccount is converted.
    /// </summary>
    public class FacebookAccount {

        [JsonProperty("facebookId")]
        public string facebookID { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("userName")]
        public string username { get; set; }

        [JsonProperty("email")]
        public string email { get; set; }

        [JsonProperty("gender")]
        public string gender { get; set; }

        public FacebookAccount() {
        }
    }

    /// <summary>
    /// Same shape as FacebookAccount without gender, filled from googleInfo.
    /// </summary>
    public class GoogleAccount {

        [JsonProperty("googleId")]
        public string googleID { get; set; }

        [JsonProperty("name")]
        public string name { get; set; }

        [JsonProperty("userName")]
        public string username { get; set; }

        [JsonProperty("email")]
        public string email { get; set; }

        public GoogleAccount() {
        }
    }

    /// <summary>
    /// Converted with ToObject from account_info. Absent linked-account objects stay null, and the
    /// two timestamps are plain longs with no unit fixed here.
    /// </summary>
    public class UserAccount {
        [JsonProperty("userId")]
        public long userID { get; set; }

        [JsonProperty("userName")]
        public string userName { get; set; }

        [JsonProperty("password")]
        public string password { get; set; }

        [JsonProperty("email")]
        public string email { get; set; }

        [JsonProperty("facebookInfo")]
        public FacebookAccount facebookAccount { get; set; }

        [JsonProperty("googleInfo")]
        public GoogleAccount googleAccount { get; set; }

        [JsonProperty("createdTime")]
        public long createdTime { get; set; }

        [JsonProperty("updatedTime")]
        public long updatedTime { get; set; }

        public UserAccount() {
        }
    }

    /// <summary>
    /// Base for the three data wrappers; only the timestamps and version are shared.
    /// </summary>
    public class Data {

        [JsonProperty("createdTime")]
        public long createdTime { get; set; }

        [JsonProperty("updatedTime")]
        public long updatedTime { get; set; }

        [JsonProperty("version")]
        public long version { get; set; }

        public Data() {
        }
    }

    /// <summary>
    /// The payload sits under a nested data key. For {"data":{"version":3,"data":{...}}},
    /// AppDataResponse gets version 3 plus the inner object.
    /// </summary>
    public class AppData : Data {

        [JsonProperty("data")]
        public JObject userData { get; set; }

        public AppData() {
        }
    }

    /// <summary>
    /// Payload key is metaData inside the outer data object.
    /// </summary>
    public class MetaData : Data {

        [JsonProperty("metaData")]
        public JObject userData { get; set; }

        public MetaData() {
        }
    }

    /// <summary>
    /// Payload key is defaultData inside the outer data object.
    /// </summary>
    public class DefaultData : Data {

         [JsonProperty("defaultData")]
        public JObject userData { get; set; }

        public DefaultData() {
        }
    }

    

    /// <summary>
    /// Common parent for user-management replies; adds nothing beyond ServiceResponse.
    /// </summary>
    public class UserManagementResponse : ServiceResponse {

        public UserManagementResponse() {
        }
    }


    /// <summary>
    /// Extends LoginUserResponse, so it keeps whatever that class parses and adds the account from
    /// account_info.
    /// </summary>
    public class SocialLoginResponse : LoginUserResponse {

        [JsonProperty("account_info")]
        public UserAccount Account { get; set; }

        public SocialLoginResponse() {
        }

        public override void PopulateObject(Newtonsoft.Json.Linq.JObject jobject) {
            base.PopulateObject(jobject);
            if (jobject["account_info"] != null) {
                // ToObject maps the nested object through the JsonProperty names on UserAccount
                // and its linked-account types.
                Account = jobject["account_info"].ToObject<UserAccount>();
            }
        }
    }

    /// <summary>
    /// Also derives from LoginUserResponse, adding the user id read as a string.
    /// </summary>
    public class RegisterUserResponse : LoginUserResponse{

        [JsonProperty("user_id")]
        public string UserID { get; set; }

        public RegisterUserResponse() {
        }

        public override void PopulateObject(Newtonsoft.Json.Linq.JObject jobject) {
            base.PopulateObject(jobject);
            if (jobject["user_id"] != null)
                UserID = jobject["user_id"].Value<string>();
        }
    }

    /// <summary>
    /// Same id field as RegisterUserResponse but derives from UserManagementResponse, so nothing
    /// from LoginUserResponse is parsed.
    /// </summary>
    public class SetUsernamePasswordResponse : UserManagementResponse {

        [JsonProperty("user_id")]
        public string UserID { get; set; }

        public SetUsernamePasswordResponse() {
        }

        public override void PopulateObject(Newtonsoft.Json.Linq.JObject jobject) {
            base.PopulateObject(jobject);
            if (jobject["user_id"] != null)
                UserID = jobject["user_id"].Value<string>();
        }
    }

    /// <summary>
    /// Same account conversion as SocialLoginResponse, without the login fields.
    /// </summary>
    public class AccountInfoResponse : UserManagementResponse {

        [JsonProperty("account_info")]
        public UserAccount Account { get; set; }

        public AccountInfoResponse() {
        }

        public override void PopulateObject(Newtonsoft.Json.Linq.JObject jobject) {
            base.PopulateObject(jobject);
            if (jobject["account_info"] != null) {
                Account = jobject["account_info"].ToObject<UserAccount>();
            }
        }
    }

    /// <summary>
    /// Keeps data as a raw JObject with no typed wrapper, unlike AppDataResponse.
    /// </summary>
    public class UserDataResponse : UserManagementResponse {

        [JsonProperty("data")]
        public JObject Data { get; set; }
        
        public UserDataResponse() {

        }

        public override void PopulateObject(Newtonsoft.Json.Linq.JObject jobject) {
            base.PopulateObject(jobject);
            
             if (jobject["data"] != null) {
                this.Data = jobject["data"].ToObject<JObject>();
            }
        }
    }

    public class AppDataResponse : UserManagementResponse {

        [JsonProperty("data")]
        public AppData Data { get; set; }
        
        public AppDataResponse() {

        }

        public override void PopulateObject(Newtonsoft.Json.Linq.JObject jobject) {
            base.PopulateObject(jobject);
            if (jobject["data"] != null) {
                this.Data = jobject["data"].ToObject<AppData>();
            }
        }
    }

    /// <summary>
    /// Parsed exactly like UserDataResponse: the data object is kept raw.
    /// </summary>
    public class InitUserWithDefaultDataResponse : UserManagementResponse {

        [JsonProperty("data")]
        public JObject Data { get; set; }
        
        public InitUserWithDefaultDataResponse() {

        }

        public override void PopulateObject(Newtonsoft.Json.Linq.JObject jobject) {
            base.PopulateObject(jobject);
            
             if (jobject["data"] != null) {
                this.Data = jobject["data"].ToObject<JObject>();
            }
        }
    }

    /// <summary>
    /// Converts data into MetaData, so version and timestamps become typed and the metaData key
    /// becomes userData.
    /// </summary>
    public class MetaDataResponse : UserManagementResponse {

        [JsonProperty("data")]
        public MetaData Data { get; set; }
        
        public MetaDataResponse() {

        }

        public override void PopulateObject(Newtonsoft.Json.Linq.JObject jobject) {
            base.PopulateObject(jobject);
            if (jobject["data"] != null) {
                this.Data = jobject["data"].ToObject<MetaData>();
            }
        }
    }

    /// <summary>
    /// Converts data into DefaultData, reading the payload from defaultData.
    /// </summary>
    public class DefaultDataResponse : UserManagementResponse {

        [JsonProperty("data")]
        public DefaultData Data { get; set; }
        
        public DefaultDataResponse() {

        }

        public override void PopulateObject(Newtonsoft.Json.Linq.JObject jobject) {
            base.PopulateObject(jobject);
            if (jobject["data"] != null) {
                this.Data = jobject["data"].ToObject<DefaultData>();
            }
        }
    }
}
