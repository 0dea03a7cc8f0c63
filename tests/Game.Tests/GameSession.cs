// Runs the player as a fresh process would: each session loads Player and the game's assembly into its
// own load context, so the game's statics start anew, as on a real restart. The backend stand-in runs in
// the test's context and outlives restarts, as the real server does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Text.Json.Nodes;
using Backend;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public sealed class Device : IDisposable
    {
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        public BackendServer Server { get; private set; }
        public GameSession Session;

        public Device() { Server = BackendServer.Start(Path.Combine(DataDir, "backend")); }

        /// <summary>A second device on the same backend (ServerPlayer/Balance: ask the first device).</summary>
        public Device(Device sameServer) { Server = sameServer.Server; }

        /// <summary>Starts the game (again) on this device's data folder, as a new process would.</summary>
        public GameSession Start(string facebookFile = null, string apps = null, bool toMenu = true)
        {
            Session?.Dispose();
            Session = new GameSession(this, facebookFile, apps);
            if (toMenu) Session.WaitFor(() => Session.Shows("PlayButton") && !((dynamic)Session.Get("GameManager", "instance")).splash.activeSelf, 30);
            return Session;
        }

        // The first run up to the second puzzle's hint tutorial (letter and category hint taken: 20 coins left).
        public static readonly string[] ToHintTutorial = { "wait 1", "click ContinueButton", "wait 4", "click Tutorial0/PlayButton", "wait 1", "click LevelButton",
            "click PuzzleButton", "wait 8", "drag 328,1560 914,1560 328,974 914,974", "wait 10",
            "click Tutorial2/LetterHintButton", "wait 1", "click Tutorial2/CategoryHintButton", "wait 1" };
        // Then GO and UP finish the second puzzle and pay the 500-coin tutorial bonus (520 coins, on puzzle 3).
        public static readonly string[] EndTutorial = { "drag 328,1560 914,1560", "wait 2", "drag 914,974 328,974", "wait 12" };

        /// <summary>Starts the game and plays the first-run tutorials through.</summary>
        public GameSession PlayTutorials()
        {
            var game = Start();
            game.Do(ToHintTutorial).Do(EndTutorial);
            Assert.Equal(520, game.Coins);
            return game;
        }

        /// <summary>The backend's store as it stands on disk.</summary>
        public JsonNode Store() => JsonNode.Parse(File.ReadAllText(Path.Combine(DataDir, "backend", "store.json")));

        /// <summary>The server's record of the player the device with this token plays as.</summary>
        public JsonNode ServerPlayer(string token)
        {
            JsonNode store = Store();
            int id = (int)store["Devices"].AsArray().First(d => (string)d["Token"] == token)["PlayerId"];
            return store["Players"].AsArray().First(p => (int)p["Id"] == id);
        }

        public int Balance(string token) => (int)ServerPlayer(token)["Coins"];

        /// <summary>Changes the store while the server is stopped, then starts it again (at the same address).</summary>
        public void EditStore(Action<JsonNode> edit)
        {
            Server.Dispose();
            JsonNode store = Store();
            edit(store);
            File.WriteAllText(Path.Combine(DataDir, "backend", "store.json"), store.ToJsonString());
            Server = BackendServer.Start(Path.Combine(DataDir, "backend"));
        }

        public void Dispose() { Session?.Dispose(); Server.Dispose(); }
    }

    public sealed class GameSession : IDisposable
    {
        sealed class Context : AssemblyLoadContext
        {
            readonly string dir;
            public Context(string dir) : base(true) { this.dir = dir; }
            protected override Assembly Load(AssemblyName name)
            {
                string path = Path.Combine(dir, name.Name + ".dll");
                // BinaryFormatter too: its type cache must not outlive the run (a restart finds this run's SaveData)
                if (name.Name is "Player" or "Game" or "LitJson" or "Newtonsoft.Json" or "System.Runtime.Serialization.Formatters" && File.Exists(path))
                    return LoadFromAssemblyPath(path);
                return null;
            }
        }

        readonly Context context;
        readonly Assembly game;
        readonly Type host;
        public readonly StringBuilder Log = new StringBuilder();

        public GameSession(Device device, string facebookFile, string apps)
        {
            string dir = AppContext.BaseDirectory;
            context = new Context(dir);
            Assembly player = context.LoadFromAssemblyName(new AssemblyName("Player"));
            game = context.LoadFromAssemblyName(new AssemblyName("Game"));
            host = player.GetType("Player.GameHost");
            Set("UnityEngine.EngineLoop", "LogSink", (Action<string>)(s => { lock (Log) Log.AppendLine(s); }));
            Set("UnityEngine.EngineLoop", "Seed", 7);
            host.GetField("Out").SetValue(null, new StringWriter(Log));
            object options = Activator.CreateInstance(player.GetType("Player.HostOptions"));
            SetMember(options, "DataDir", Path.Combine(device.DataDir, "game"));
            SetMember(options, "ServerUrl", device.Server.Url);
            SetMember(options, "FacebookFile", facebookFile ?? Path.Combine(dir, "Facebook", "account.json"));
            SetMember(options, "Apps", (apps ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries));
            host.GetMethod("Start").Invoke(null, new[] { options });
        }

        public string Screen() => (string)host.GetMethod("Screen").Invoke(null, null);

        /// <summary>Runs a typed command, as the player does; one frame runs after it.</summary>
        public GameSession Do(params string[] commands)
        {
            foreach (string c in commands) host.GetMethod("Command").Invoke(null, new object[] { c });
            return this;
        }

        public GameSession Wait(float seconds) => Do("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));

        /// <summary>Runs game time until the condition holds; fails after the given game seconds.</summary>
        public void WaitFor(Func<bool> condition, float seconds = 10)
        {
            for (float t = 0; t < seconds; t += 0.1f)
            {
                if (condition()) return;
                Call("UnityEngine.EngineLoop", "RunFrames", 5);
            }
            Assert.True(condition(), "timed out; screen:\n" + Screen() + "\nlog:\n" + Log);
        }

        public bool Shows(string text) => Screen().Contains(text);

        public Type T(string name) => game.GetType(name, true);
        public object Get(string type, string member)
        {
            Type t = T(type);
            var f = t.GetField(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            return f != null ? f.GetValue(null) : t.GetProperty(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }
        public void Set(string type, string member, object value)
        {
            Type t = T(type);
            var f = t.GetField(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            if (f != null) f.SetValue(null, value);
            else t.GetProperty(member, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }
        public object Call(string type, string method, params object[] args) =>
            T(type).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(null, args);

        public int Coins => (int)Get("User", "coins");
        public string Token => (string)Call("UnityEngine.PlayerPrefs", "GetString", "device_token", "");
        public int Pref(string key) => (int)Call("UnityEngine.PlayerPrefs", "GetInt", key, 0);

        static void SetMember(object o, string name, object value)
        {
            var f = o.GetType().GetField(name);
            if (f != null) f.SetValue(o, value); else o.GetType().GetProperty(name).SetValue(o, value);
        }

        bool disposed;

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            try { host.GetMethod("Stop").Invoke(null, null); } catch (Exception) { }
            context.Unload();
        }
    }
}
