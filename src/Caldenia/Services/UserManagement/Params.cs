/*
 * Request field names for the user-management service, kept as constants so requests spell each
 * key the same way.
 */
namespace Caldenia.Services.UserManagement {
    public class Params
    {
        /// <summary>
        /// ID is the underscored identifier key and differs from USER_ID below.
        /// </summary>
        public const string ID = "_id";

        public const string APP_ID = "app_id";
        
        public const string API_KEY = "api_key";

	    public const string API_SECRET = "api_secret";
        
        public const string ACTION = "action";

        public const string VERSION = "version";
        
        public const string SESSION_TOKEN = "session_token";

	    public const string USER_NAME = "user_name";

	    public const string PASSWORD = "password";

		public const string EMAIL = "email";

        public const string DATA = "data";
        
        public const string USER_ID = "user_id";
    
        /// <summary>
        /// ACCOUNT_INFO matches the key that SocialLoginResponse and AccountInfoResponse read.
        /// </summary>
        public const string ACCOUNT_INFO = "account_info";

        public const string ACCESS_TOKEN = "access_token";
    }
}
