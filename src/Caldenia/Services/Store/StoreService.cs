/*
 * Client for store operations that requires a logged-in user. Requests are built with
 * StoreServiceRequestBuilder. LoginUser goes over the user connection with API key, app id, user
 * name and password. Item and purchase requests go over the second connection with the resulting
 * session token attached. AuthorizeAndSend logs in lazily when no token is cached, and Send clears
 * the token on error code AUTH002 so the next call logs in again.
 */
using System;
using Caldenia.Services;
using Caldenia.Services.Store;
using Newtonsoft.Json;

namespace Caldenia.Services.store {
    public class StoreService {
                
        /// <summary>
        /// Both connections are opened once by initConnections: one only for login, the other for
        /// every other request.
        /// </summary>
        private IProtocol userServiceConnection;
        private IProtocol leaderboardServiceConnection;

        private int appID;
        /// <summary>
        /// Empty until a login succeeds through AuthorizeAndSend; shared by all calls on this
        /// instance.
        /// </summary>
        private String userSessionToken = string.Empty;

        private string username = string.Empty;
        private string password = string.Empty;
        private string apiKey = string.Empty;

        /// <summary>
        /// Connections are created before the fields are set; an unsupported protocol throws there,
        /// so no instance is produced.
        /// </summary>
        public StoreService(string apikey, int appID, string username, string password, Protocol protocol)
        {
            initConnections(protocol);
            this.username = username;
            this.password = password;
            this.apiKey = apikey;
            this.appID = appID;
        }

        public void GetStoreItems(Action<StoreServiceResponse> callback)
        {
            var request = new StoreServiceRequestBuilder()
                .Build(8000);

            AuthorizeAndSend<StoreServiceResponse>(request, callback);
        }

        public void VerifyITunesPurchase(string receipt, Action<StoreServiceResponse> callback)
        {
            var request = new StoreServiceRequestBuilder()
                .Build(8001);
            request.Add(Params.RECEIPT, receipt);

            AuthorizeAndSend<StoreServiceResponse>(request, callback);
        }

        public void VerifyGooglePlayPurchase(string signedData, string signature, string itemID, Action<StoreServiceResponse> callback)
        {
            var request = new StoreServiceRequestBuilder()
                .Build(8002);
            request.Add(Params.SIGNED_DATA, signedData);
            request.Add(Params.ITEM_ID, itemID);
            request.Add(Params.SIGNATURE, signature);

            AuthorizeAndSend<StoreServiceResponse>(request, callback);
        }

        /// <summary>
        /// Sends credentials without a token, so it works while userSessionToken is empty. Called
        /// directly, its token is handed to the callback but not stored here.
        /// </summary>
        public void LoginUser(Action<LoginUserResponse> callback)
        {
             var request = new StoreServiceRequestBuilder()
                 .Add(Params.ACTION, 2001)
                 .Add(Params.API_KEY, this.apiKey)
                 .Add(Params.APP_ID, this.appID)
                 .Add(Params.USER_NAME, username)
                 .Add(Params.PASSWORD, password);

            Send(userServiceConnection, request, callback);
        }

        /// <summary>
        /// Only Protocol.HTTP is handled. The user connection takes literal host and port values
        /// instead of constants from Store.Configuration.
        /// </summary>
        void initConnections(Protocol protocol)
        {
            switch (protocol)
            {
                case Protocol.HTTP:
                    leaderboardServiceConnection = new HttpProtocol(Caldenia.Services.Store.Configuration.HTTP_HOST, Caldenia.Services.Store.Configuration.HTTP_PORT);
                    
                    userServiceConnection = new HttpProtocol("http://users.example", "35010");
                    break;

                default:
                    throw new ArgumentException("protocol not supported yet!");
            }

        }

        private void Send<T>(IProtocol protocol, IRequest request, Action<T> callback) where T : ServiceResponse, new() {
            protocol.Send<T>(request, (T result) => {
                if ("AUTH002".Equals(result.ErrorCode)) {
                    this.userSessionToken = string.Empty;
                }
                callback(result);
            });
        }

        /// <summary>
        /// Follows the same flow as the document store. A cached token is added as session_token
        /// and the request sent. Otherwise a login runs first and the request goes out from its
        /// callback; if the login fails, a new T carrying the login error is returned without
        /// sending.
        /// </summary>
        private void AuthorizeAndSend<T>(IRequest request, Action<T> callback) where T : ServiceResponse, new() {
            if (!string.IsNullOrEmpty(userSessionToken)) {
                request.Add(Params.SESSION_TOKEN, userSessionToken);
                Send(leaderboardServiceConnection, request, callback);
            } else {
                LoginUser((LoginUserResponse r) => {
                    if (r.IsSuccess == true) {
                        this.userSessionToken = r.SessionToken;
                        request.Add(Params.SESSION_TOKEN, userSessionToken);
                        Send(leaderboardServiceConnection, request, callback);
                    } else {
                        var result = new T();
                        result.IsSuccess = false;
                        result.ErrorCode = r.ErrorCode;
                        result.ErrorMessage = r.ErrorMessage;
                        callback(result);
                    }
                });
            }
        }

        
    }

	   
}
