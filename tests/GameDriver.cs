using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Shared by the tests that play the game: starts it as the host does, on a fresh engine, against
// the stand-in server, and plays it through the host's commands.
public static class GameDriver {

    // A new start of the game, as a new process: the game's static state is as at launch.
    public static void Start(string prefsFile = null, bool offline = false, Action prefs = null) {
        TestBackend.Start();
        EngineHost.Reset();
        typeof(FirstRunCheck).GetField("isGameStarted", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        typeof(SmartIAPListener).GetField("_instanceFound", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        EngineHost.SetField(GameState.Instance, "_valueChangedEvent", null);
        EngineHost.SetField(GameState.Instance, "OnEnergyChanged", null);
        EngineHost.Offline = offline;
        PlayerPrefs.FilePath = prefsFile;
        prefs?.Invoke();
        Scenes.Register();
        EngineHost.LoadScene(0);
    }

    public static void Until(Func<bool> done, float seconds = 20) {
        Assert.True(EngineHost.RunUntil(done, seconds), "timed out; the screen shows:\n" + Commands.Screen());
    }

    // The text of the topmost active label with this name, or null.
    public static string Text(string name) {
        return Commands.Active<UILabel>().LastOrDefault(l => l.name == name)?.text;
    }

    public static bool Shows(string text) {
        return Commands.Active<UILabel>().Any(l => l.text == text);
    }

    public static void Click(string name) {
        Assert.True(Commands.Click(name), "nothing to click named " + name + "; the screen shows:\n" + Commands.Screen());
        EngineHost.Step();
    }

    public static void Type(string text) {
        Assert.True(Commands.Type(text));
        EngineHost.Step();
    }

    // A new player signs up with this name and reaches the main menu.
    public static void SignUp(string name) {
        Until(() => Commands.Active<UIInput>().Any());
        Type(name);
        Until(() => Text("PlayerName") == name);
    }

    // The signed-in player's state as the server keeps it.
    public static JObject ServerState() {
        JObject data = null;
        Singleton<CaldeniaServerManager>.Instance.GetUserData(PlayerPrefs.GetString("UsernameKey"), PlayerPrefs.GetString("UserPasswordKey"), r => data = r.Data);
        Until(() => data != null);
        return data;
    }
}
