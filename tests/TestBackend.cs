using System;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Shared by every test that talks to the backend: starts the stand-in server in this process once
// and sends the library's calls to it instead of the hosts named in the code.
public static class TestBackend {

    public static void Start() {
        Environment.SetEnvironmentVariable("CALDENIA_HOST", "http://127.0.0.1");
        Backend.BackendServer.Start();
    }

    // Makes a call that answers through a callback, and waits for the answer.
    public static T Call<T>(Action<Action<T>> call) {
        var reply = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        call(reply.SetResult);
        Assert.True(reply.Task.Wait(TimeSpan.FromSeconds(20)), "no reply");
        return reply.Task.Result;
    }
}
