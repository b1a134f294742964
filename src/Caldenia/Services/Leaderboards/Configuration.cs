/*
 * The score server's host and port, used by the HttpProtocol of both services.
 */
namespace Caldenia.Services.Leaderboards {
    public class Configuration {

        public const string HTTP_HOST = "http://scores.example";
        public const string HTTP_PORT = "35020";
    }
}
