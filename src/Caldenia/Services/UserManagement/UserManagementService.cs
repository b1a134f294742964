/*
 * Client for the user service. Each call builds a request with a numbered action (2001 to 2008)
 * and the username, and most calls go through AuthorizeAndSend. That method reuses the cached
 * session token for the same user, or logs in first. LoginUser is the only place that fills the
 * cache. Send, which every request passes through, adds the API key and app ID, and clears the
 * token on AUTH002. The leaderboard service calls both methods, so it uses the same session
 * handling.
 */
using System;
using Caldenia.Services;
using Newtonsoft.Json.Linq;

namespace Caldenia.Services.UserManagement {
    public class UserManagementService {

        private IProtocol userServiceConnection;

        private int appID;
        private string apiKey;
        private string sessionUser = string.Empty;
        /// <summary>
        /// The one cached session: the user it belongs to and its token. An empty token means there
        /// is no session.
        /// </summary>
        private string sessionToken = string.Empty;

        public UserManagementService(string apiKey, int appID, Protocol protocol) {
            userServiceConnection = new HttpProtocol(Configuration.HTTP_HOST, Configuration.HTTP_PORT);
            this.apiKey = apiKey;
            this.appID = appID;
        }

        public void RegisterUser(string username, string password, string email, Action<RegisterUserResponse> callback) {
            var request = new UserManagementRequestBuilder()
                .Build(2002, username)
                .Add(Params.PASSWORD, password)
                .Add(Params.EMAIL, email);
            // Registration is sent without a session token.
            Send(userServiceConnection, request, callback);
        }

        public void LoginUser(string username, string password, Action<LoginUserResponse> callback) {
            var request = new UserManagementRequestBuilder()
                .Build(2001, username)
                .Add(Params.PASSWORD, password);
            // The cache is updated before the caller's callback runs, so a call made from that
            // callback reuses the new token. A failed login leaves the old session as it was.
            Send(userServiceConnection, request, (LoginUserResponse r) => {
                if (r.IsSuccess) {
                    this.sessionUser = username;
                    this.sessionToken = r.SessionToken;
                }
                callback(r);
            });
        }

        public void GetAccountInfo(string username, string password, Action<AccountInfoResponse> callback) {
            Send(2003, username, password, callback);
        }

        public void SaveUserData(string username, string password, JObject data, Action<UserManagementResponse> callback) {
            var request = new UserManagementRequestBuilder()
                .Build(2004, username)
                .Add(Params.DATA, data);
            AuthorizeAndSend(userServiceConnection, request, username, password, callback);
        }

        public void GetUserData(string username, string password, Action<UserDataResponse> callback) {
            Send(2005, username, password, callback);
        }

        public void InitUserWithDefaultData(string username, string password, Action<InitUserWithDefaultDataResponse> callback) {
            Send(2006, username, password, callback);
        }

        public void GetAppDefaultData(string username, string password, Action<DefaultDataResponse> callback) {
            Send(2007, username, password, callback);
        }

        public void GetAppMetaData(string username, string password, float version, Action<MetaDataResponse> callback) {
            var request = new UserManagementRequestBuilder()
                .Build(2008, username)
                .Add(Params.VERSION, version);
            AuthorizeAndSend(userServiceConnection, request, username, password, callback);
        }

        /// <summary>
        /// Shorthand for actions whose request holds only the action and the username.
        /// </summary>
        private void Send<T>(int action, string username, string password, Action<T> callback) where T : ServiceResponse, new() {
            AuthorizeAndSend(userServiceConnection, new UserManagementRequestBuilder().Build(action, username), username, password, callback);
        }

        // Also used by the leaderboard service, whose calls go with this service's session.
        internal void Send<T>(IProtocol protocol, IRequest request, Action<T> callback) where T : ServiceResponse, new() {
            request.Add(Params.API_KEY, apiKey).Add(Params.APP_ID, appID);
            protocol.Send<T>(request, (T result) => {
                // AUTH002 clears the cached token, so the next authorized call logs in again. The
                // failed response still reaches the callback unchanged, with no retry here.
                if ("AUTH002".Equals(result.ErrorCode)) {
                    this.sessionToken = string.Empty;
                }
                callback(result);
            });
        }

        internal void AuthorizeAndSend<T>(IProtocol protocol, IRequest request, string username, string password, Action<T> callback) where T : ServiceResponse, new() {
            // The token is reused only for the user it was issued to, and the password is not
            // checked then. For example, with a session for user a, a call for user b logs in as b
            // and replaces the cache, so a's next call logs in again.
            if (!string.IsNullOrEmpty(sessionToken) && username == sessionUser) {
                request.Add(Params.SESSION_TOKEN, sessionToken);
                Send(protocol, request, callback);
            } else {
                // The login goes over this service's own connection, while the request itself goes
                // over the protocol passed in.
                LoginUser(username, password, (LoginUserResponse r) => {
                    if (r.IsSuccess == true) {
                        request.Add(Params.SESSION_TOKEN, r.SessionToken);
                        Send(protocol, request, callback);
                    } else {
                        // A failed login comes back as the caller's response type, carrying the
                        // login's error code and message.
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
