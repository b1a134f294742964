/*
 * Request field names shared by the store and login calls, so builders and services spell each key
 * the same way.
 */
namespace Caldenia.Services.Store {
    public class Params
    {
        public const string APP_ID = "app_id";
        
        public const string API_KEY = "api_key";

	    public const string API_SECRET = "api_secret";
        
        /// <summary>
        /// StoreService attaches its cached login token under this key.
        /// </summary>
        public const string SESSION_TOKEN = "session_token";

		public const string ACCESS_TOKEN = "access_token";

		public const string ACTION = "action";

        public const string CORRELATION_ID = "correlation_id";

	    public const string USER_ID = "user_id";

	    public const string USER_NAME = "user_name";

	    public const string PASSWORD = "password";

		public const string EMAIL = "email";

        public const string DATA = "data";

        /// <summary>
        /// RECEIPT, ITEM_ID, SIGNED_DATA and SIGNATURE carry the purchase-verification payloads.
        /// </summary>
        public const string RECEIPT = "receipt";

        public const string ITEM_ID = "item_id";

        public const string SIGNED_DATA = "signed_data";

        public const string SIGNATURE = "signature";
        

        public Params()
        {
        }
    }
}
