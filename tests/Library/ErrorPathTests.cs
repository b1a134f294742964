/*
 * Checks that the backend client reports bad credentials, taken names, missing documents, lapsed
 * tokens and refused connections through the IsSuccess and ErrorCode fields of the response it
 * hands to the callback. Each test passes Call a lambda that starts one request with its callback
 * and gets the response back. NewStorage builds a storage client with a chosen secret and
 * transport. LapsingProtocol sits between a storage client and the HTTP transport: it spoils one
 * token and records each request's action. QueueContext holds callbacks posted to the caller's
 * synchronization context until the test runs them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Caldenia.Services;
using Caldenia.Services.UserManagement;
using Xunit;
using static TestBackend;

namespace Tests.Library {
    // The library's failures: each comes back as a response with IsSuccess false, never a throw.
    public class ErrorPathTests {

        public ErrorPathTests() {
            // xUnit builds a new instance for each test, so Start runs before every test.
            Start();
        }

        static Storage NewStorage(string secret, IProtocol protocol = null) {
            // A null protocol means a plain HttpProtocol to the test server on port 8875.
            return new Storage("YOUR_API_KEY", secret, protocol ?? new HttpProtocol("http://203.0.113.10", "8875"));
        }

        [Fact]
        public void WrongCredentialsAndUnknownUserFailTheCall() {
            // Only the secret is wrong here, and the server answers AUTH001, the same code it
            // gives a user who does not exist.
            var denied = Call<FindDocumentsResponse>(cb => NewStorage("wrong").FindDocuments("Test", "Any", cb));
            Assert.Equal((false, "AUTH001"), (denied.IsSuccess, denied.ErrorCode));

            var users = new UserManagementService("YOUR_API_KEY", 0, Protocol.HTTP);
            var unknown = Call<UserDataResponse>(cb => users.GetUserData(ServiceTests.NewName(), "pw", cb));
            Assert.Equal((false, "AUTH001"), (unknown.IsSuccess, unknown.ErrorCode));
        }

        [Fact]
        public void TakenNameCannotRegisterAgain() {
            var name = ServiceTests.NewName();
            ServiceTests.Register(name);
            var users = new UserManagementService("YOUR_API_KEY", 0, Protocol.HTTP);
            // Registering a taken name fails with USR001 even with a different password and email.
            var again = Call<RegisterUserResponse>(cb => users.RegisterUser(name, "other", "x@players.example", cb));
            Assert.Equal((false, "USR001"), (again.IsSuccess, again.ErrorCode));
        }

        [Fact]
        public void UnknownDocumentIsNotFound() {
            var missing = Call<FindDocumentResponse>(cb => NewStorage("YOUR_API_SECRET").FindDocument("Test", "Any", "no-such-id", cb));
            // A missing document yields DOC001 and a null Document, not an exception.
            Assert.Equal((false, "DOC001", null), (missing.IsSuccess, missing.ErrorCode, missing.Document));
        }

        // Replaces the token of one request, as if it had lapsed on the server, and notes each action sent.
        class LapsingProtocol : IProtocol {
            /// <summary>
            /// The action field of every request sent through this protocol, in order.
            /// </summary>
            public readonly List<object> Actions = new List<object>();
            /// <summary>
            /// When set, the next request that carries a token has it overwritten; the flag is then
            /// cleared, so exactly one request is spoiled.
            /// </summary>
            public bool Lapse;
            readonly IProtocol http = new HttpProtocol("http://203.0.113.10", "8875");

            public void Send<T>(IRequest request, Action<T> callback) where T : ServiceResponse, new() {
                // Requests without a token field pass through unchanged and leave Lapse set.
                if (Lapse && request.Fields.ContainsKey("token")) {
                    request.Add("token", "lapsed");
                    Lapse = false;
                }
                Actions.Add(request.Fields["action"]);
                http.Send(request, callback);
            }
        }

        [Fact]
        public void LapsedTokenFailsOnceThenTheNextCallAuthorizesAgain() {
            var protocol = new LapsingProtocol();
            var storage = NewStorage("YOUR_API_SECRET", protocol);
            // A fresh client's first count succeeds.
            Assert.True(Call<DocumentsCountResponse>(cb => storage.DocumentsCount("Test", "Any", cb)).IsSuccess);
            protocol.Lapse = true;
            Assert.Equal("AUTH002", Call<DocumentsCountResponse>(cb => storage.DocumentsCount("Test", "Any", cb)).ErrorCode);
            Assert.True(Call<DocumentsCountResponse>(cb => storage.DocumentsCount("Test", "Any", cb)).IsSuccess);
            // The first and third calls each send the same two requests, while the second sends
            // only one. So the failing call reused its stored token, and the call after the
            // failure repeated the request that opened the first call.
            Assert.Equal(new object[] { 1, 18, 18, 1, 18 }, protocol.Actions);
        }

        class QueueContext : SynchronizationContext {
            /// <summary>
            /// BlockingCollection lets the test thread wait, with a timeout, for a post made on
            /// another thread.
            /// </summary>
            public readonly BlockingCollection<Action> Posted = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback d, object state) {
                // The callback is queued rather than run, so the test decides when the response is
                // delivered.
                Posted.Add(() => d(state));
            }
        }

        [Fact]
        public void RefusedConnectionFailsThroughTheCallersContext() {
            var context = new QueueContext();
            ServiceResponse reply = null;
            SynchronizationContext.SetSynchronizationContext(context);
            try {
                // Port 1 refuses the connection, so an empty RequestBuilder is enough.
                new HttpProtocol("http://203.0.113.10", "1").Send<ServiceResponse>(new RequestBuilder(), r => reply = r);
            } finally {
                // Cleared in finally so that later code on this thread does not post into the
                // queueing context.
                SynchronizationContext.SetSynchronizationContext(null);
            }
            // Waits up to 20 seconds for the failure to be posted. reply is still null at that
            // point, which shows the callback ran only through the posted action.
            Assert.True(context.Posted.TryTake(out var post, TimeSpan.FromSeconds(20)));
            Assert.Null(reply);
            post();
            Assert.Equal((false, "NET001"), (reply.IsSuccess, reply.ErrorCode));
        }
    }
}
