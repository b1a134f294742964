// Stand-in for the game's backend servers: starts them on 127.0.0.1 and runs until stopped.
using System.Threading;

namespace Backend {
    public static class Program {
        public static void Main() {
            BackendServer.Start();
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
