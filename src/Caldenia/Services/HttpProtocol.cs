/*
 * Sends service requests over HTTP. Send turns a request's fields into a JSON body and chains a
 * Post onto the one before, so replies come back in the order the requests were made. Post fills a
 * fresh response from the reply, or marks it failed, and then passes it to the callback.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Caldenia.Services {
    public enum Protocol {
        HTTP
    }

    public interface IProtocol {
        void Send<T>(IRequest request, Action<T> callback) where T : ServiceResponse, new();
    }

    public class HttpProtocol : IProtocol {

        /// <summary>
        /// A single HttpClient is shared by every instance.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        private string host;
        private string port;
        /// <summary>
        /// The tail of the chain of posts. It starts out completed, so the first post runs at once.
        /// </summary>
        private Task previous = Task.CompletedTask;

        public HttpProtocol(string host, string port) {
            this.host = host;
            this.port = port;
        }

        // Posts the request's fields as one JSON object, after the reply to the one sent before; the
        // reply reaches the callback through the caller's SynchronizationContext (a pool thread if it
        // has none), never before Send returns.
        public void Send<T>(IRequest request, Action<T> callback) where T : ServiceResponse, new() {
            var context = SynchronizationContext.Current;
            var hostOverride = Environment.GetEnvironmentVariable("CALDENIA_HOST");
            // A non-empty CALDENIA_HOST replaces the host but keeps the port: with host h and port
            // 35020, the URL is h:35020/.
            var url = (string.IsNullOrEmpty(hostOverride) ? host : hostOverride) + ":" + port + "/";
            var body = new StringContent(FGJson.ToJson(request.Fields), Encoding.UTF8, "application/json");
            lock (this) {
                // ContinueWith runs whatever the outcome of the earlier post. Unwrap makes the new
                // tail wait for the whole async Post, not just its start, so posts never overlap.
                // The lock stops two callers from chaining onto the same tail.
                previous = previous.ContinueWith(_ => Post(url, body, context, callback)).Unwrap();
            }
        }

        private async Task Post<T>(string url, StringContent body, SynchronizationContext context, Action<T> callback) where T : ServiceResponse, new() {
            var result = new T();
            try {
                var reply = await client.PostAsync(url, body);
                reply.EnsureSuccessStatusCode();
                result.PopulateObject(JObject.Parse(await reply.Content.ReadAsStringAsync()));
            } catch (Exception e) {
                result.IsSuccess = false;
                result.ErrorCode = "NET001";
                result.ErrorMessage = e.Message;
            }
            if (context != null) {
                context.Post(_ => callback(result), null);
            } else {
                callback(result);
            }
        }
    }
}
