/*
 * Host and port constants for the store connection that StoreService opens.
 */
using Caldenia.Services;

namespace Caldenia.Services.Store {
    public class Configuration
    {
        public const string HTTP_HOST = "http://203.0.113.10";
        public const string HTTP_PORT = "9007";

        public Configuration() {

        }
    }
}
