// Stand-in for the game's backend services: the HTTP plumbing shared by the storage, user,
// leaderboard and store services, and the store service itself. Everything is kept in memory.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend {
    // A failed call: answered as success false with this error code and message.
    public class Fail : Exception {
        public string Code { get; }

        public Fail(string code, string message) : base(message) {
            Code = code;
        }
    }

    public static class BackendServer {
        static readonly object gate = new object();
        static bool started;

        // Starts the four services and the Photon relay once; later calls do nothing.
        public static void Start() {
            lock (gate) {
                if (started) {
                    return;
                }
                Listen(8875, StorageService.Handle);
                Listen(35010, UserService.HandleUsers);
                Listen(35020, UserService.HandleLeaderboards);
                Listen(9007, HandleStore);
                Relay.Start();
                started = true;
            }
        }

        public static JObject ReadResource(string name) {
            return JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", name + ".json")));
        }

        static void Listen(int port, Func<JObject, JObject> handle) {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(async () => {
                while (true) {
                    var context = await listener.GetContextAsync();
                    _ = Task.Run(() => Answer(context, handle));
                }
            });
        }

        static void Answer(HttpListenerContext context, Func<JObject, JObject> handle) {
            JObject reply;
            try {
                var request = JObject.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
                lock (gate) {
                    reply = handle(request);
                }
                reply["success"] = true;
            } catch (Exception e) {
                reply = new JObject {
                    ["success"] = false,
                    ["error_code"] = (e as Fail)?.Code ?? "REQ001",
                    ["error_message"] = e.Message
                };
            }
            var bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            context.Response.ContentType = "application/json";
            // One request a connection, so the client never reuses a connection that the listener has closed.
            context.Response.KeepAlive = false;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        // The store: its items are the app's in-app packs; no purchase can be verified here.
        static JObject HandleStore(JObject request) {
            UserService.FindSession(request);
            switch ((int)request["action"]) {
                case 8000:
                    return new JObject { ["items"] = ReadResource("Metadata")["InApps"] };
                case 8001:
                case 8002:
                    throw new Fail("STORE001", "The purchase could not be verified.");
                default:
                    throw new Fail("REQ001", "Unknown action.");
            }
        }
    }
}
