/// <summary>
/// This delays a callback without blocking: a coroutine on the given behaviour waits the given
/// number of seconds, runs the action, then runs the optional callback if one was supplied.
/// </summary>
public static class MonoExtensions {
    public static void PerformActionWithDelay(this UnityEngine.MonoBehaviour mono, float delay, System.Action action, System.Action callback = null) {
        // The coroutine belongs to this behaviour, so destroying it or deactivating its GameObject
        // ends the wait and neither action runs.
        mono.StartCoroutine(PerformActionWithDelayRoutine(mono, delay, action, callback));
    }

    private static System.Collections.IEnumerator PerformActionWithDelayRoutine(this UnityEngine.MonoBehaviour mono, float delay, System.Action action, System.Action callback) {
        yield return new UnityEngine.WaitForSeconds(delay);

        action();

        if (callback != null) {
            callback();
        }
    }
}
