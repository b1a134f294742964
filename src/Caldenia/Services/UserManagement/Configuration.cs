/*
 * Host and port constants for the user-management service, both kept as strings.
 */
using Caldenia.Services;

namespace Caldenia.Services.UserManagement {
    public class Configuration {

        public const string HTTP_HOST = "http://users.example";
        public const string HTTP_PORT = "35010";
    }
}
