/*
 * Base for the scenario tests. Each test object sends Console output into a buffer until Dispose,
 * which restores the console, closes any schedule server and fails if the buffer holds "Error:".
 * Start wipes the PlayerPrefs file and passes it and the schedule URL through environment
 * variables, then Restart resets Host and runs Game.Start. Do, Until and the lookups drive and
 * read the running program through Game and Host, and the walkthroughs chain them into the usual
 * routes into a scene.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Example;
using Quarara;
using Quarara.JejuSport;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Each test starts from a clean engine; scripts must log no error meanwhile.</summary>
    public abstract class Drive : IDisposable
    {
        /// <summary>
        /// Every test shares this one file, which works because the assembly attribute runs tests
        /// one at a time and Start deletes the file first.
        /// </summary>
        static readonly string Prefs = Path.Combine(Path.GetTempPath(), "quarara-tests.prefs");
        readonly StringWriter _log = new StringWriter();
        readonly TextWriter _stdout = Console.Out;
        HttpListener _server;

        /// <summary>
        /// Console.SetOut is process-wide, so everything written to Console from here until Dispose
        /// lands in _log.
        /// </summary>
        protected Drive() => Console.SetOut(_log);
        protected string Log => _log.ToString();

        public virtual void Dispose()
        {
            // Restored before the assertion so that, when it throws, later output goes to the real
            // console again.
            Console.SetOut(_stdout);
            _server?.Close();
            Assert.DoesNotContain("Error:", Log);
        }

        /// <summary>Fresh PlayerPrefs file and schedule URL, clean engine, then the program's start.</summary>
        protected static void Start(string url = "", params string[] args)
        {
            File.Delete(Prefs);
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Prefs);
            Environment.SetEnvironmentVariable("BILLBOARD_SCHEDULE_URL", url);
            Restart(args);
        }

        /// <summary>A restart of the program: the engine is clean, PlayerPrefs stay.</summary>
        protected static void Restart(params string[] args)
        {
            Host.Reset();
            Game.Start(args);
        }

        /// <summary>Typed commands; a click or type that would miss fails the test.</summary>
        protected static void Do(params string[] lines)
        {
            foreach (var line in lines)
            {
                // line[6..] is the name after "click "; the target must be active in the hierarchy
                // with an interactable Selectable, and an object without a Selectable counts as a
                // miss.
                if (line.StartsWith("click "))
                    Assert.True(Game.FindAll().Any(o => o.name == line[6..] && o.activeInHierarchy && o.GetComponent<Selectable>()?.interactable == true), line);
                // Typing needs a selected object that carries a TMP_InputField.
                if (line.StartsWith("type "))
                    Assert.NotNull(Selected?.GetComponent<TMP_InputField>());
                Game.Execute(line);
            }
        }

        /// <summary>Runs frames until the condition holds (the web request runs on the wall clock).</summary>
        protected static void Until(Func<bool> done)
        {
            var end = DateTime.Now.AddSeconds(10);
            // The deadline is wall-clock time rather than a frame count; the assert after the loop
            // checks the condition once more after the last frame.
            while (!done() && DateTime.Now < end)
                Host.Frame();
            Assert.True(done(), "timed out");
        }

        protected static GameObject F(string name) => Game.Find(name);
        protected static T C<T>(string name) => F(name).GetComponent<T>();
        protected static string Text(string name) => C<TMP_Text>(name).text;
        protected static bool Active(string name) => F(name)?.activeInHierarchy == true;
        protected static float Alpha(string name) => C<CanvasGroup>(name).alpha;
        protected static GameObject Selected => EventSystem.current.currentSelectedGameObject;
        protected static string SceneName => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        protected static JejuPlayerController Pc => (JejuPlayerController)PlayerController.Instance;
        protected static Vector3 Pos => F("Player").transform.position;
        protected static Animator Anim => F("Player").GetComponentInChildren<Animator>();
        protected static JejuSportGameInstance Instance => GameInstance<JejuSportGameInstance>.Instance;
        /// <summary>
        /// Gives NaN when the mixer reports no Master value, so any equality assertion on it fails.
        /// </summary>
        protected static float Master => Instance.AudioMixer.GetFloat("Master", out var v) ? v : float.NaN;

        protected static object Get(object target, string field)
        {
            // Walks from the runtime type up through its bases; DeclaredOnly limits each lookup to
            // one level, so private fields of base classes are found and the most derived match
            // wins.
            for (var t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
                    return f.GetValue(target);
            throw new ArgumentException(field);
        }

        protected static T Make<T>(GameObject parent = null, bool active = true) where T : Component =>
            Build.Obj(typeof(T).Name, parent, active).AddComponent<T>();

        // ---- the walkthroughs ----
        protected static void ToCharacterScene(string url = "") { Start(url); Do("wait 2.1", "click Enter"); }
        protected static void Nickname(string name = "철수") => Do("click NicknameField", "type " + name, "click Apply");

        protected static void ToStadium(string url = "", string name = "철수")
        {
            ToCharacterScene(url);
            Nickname(name);
            Do("click Enter", "wait 4");
        }

        protected static void ToHall(string name = "철수")
        {
            ToStadium("", name);
            // Holding a for 6 s walks onto the portal; OK confirms the trip and 4 s covers the
            // load.
            Do("down a", "wait 6", "up a", "click OK", "wait 4");
            Assert.Equal("Exhibit_Hall", SceneName);
        }

        protected static void ToLanlenix(string name = "영희")
        {
            Start("", "LanlenixDay");
            Nickname(name);
            Do("click Enter", "wait 3", "lmb");
        }

        protected static void ToChair() => Do("down w", "wait 4", "up w");

        /// <summary>Serves the billboard schedule on a free local port; returns its URL.</summary>
        protected string Serve(string body, int status = 200)
        {
            // Port 0 makes the OS pick a free port; the probe is stopped again so HttpListener can
            // bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = $"http://127.0.0.1:{port}/";
            _server = new HttpListener();
            _server.Prefixes.Add(url);
            _server.Start();
            // Local copy for the thread: once Dispose closes _server, GetContext throws and the
            // empty catch ends the loop.
            var server = _server;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = server.GetContext();
                        // Every request, whatever its path, gets the same body and status.
                        var bytes = Encoding.UTF8.GetBytes(body);
                        context.Response.StatusCode = status;
                        context.Response.OutputStream.Write(bytes);
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return url;
        }
    }
}
