// The start: sets persistentDataPath, reachability, the server address and the Facebook account
// from options, builds the scene, then reads device input from stdin, one command a line, and
// prints what the scripts log.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        const string Usage = "usage: Host [--data DIR] [--server URL] [--offline] [--facebook ID:NAME]";

        /// <summary>
        /// Options are read left to right, so a later --data or --server replaces an earlier one.
        /// Any unknown argument prints the usage and returns 2 before anything is built.
        /// Engine.Reset runs before Scene.Build, and both run before the first command is read.
        /// </summary>
        public static int Main(string[] args)
        {
            string server = "http://127.0.0.1:8080/";
            // The default data folder sits under the per-user local application data folder. If
            // --data is given, its full path replaces the default.
            Engine.PersistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "rhythm-game");
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": Engine.PersistentDataPath = Path.GetFullPath(args[++i]); break;
                    // Trailing slashes are trimmed and exactly one is put back, so "x//" becomes
                    // "x/". Scene.Build appends paths such as "Songs/" straight onto this value.
                    case "--server": server = args[++i].TrimEnd('/') + "/"; break;
                    case "--offline": Engine.Reachability = NetworkReachability.NotReachable; break;
                    // The ID:NAME text goes to FB.DeviceAccount exactly as typed and is not split
                    // here.
                    case "--facebook": FB.DeviceAccount = args[++i]; break;
                    default: Console.Error.WriteLine(Usage); return 2;
                }
            }
            Console.WriteLine("data: " + Engine.PersistentDataPath + "  server: " + server + "  (type help)");
            Engine.Reset();
            Scene.Build(server);
            var commands = new Commands();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Execute returns false only for quit, and quit has already sent
                // OnApplicationQuit, so Main returns at once.
                if (!commands.Execute(line)) return 0;
            }
            // When stdin ends, quit runs here so the scripts still get OnApplicationQuit. Its
            // false result is ignored.
            commands.Execute("quit");
            return 0;
        }
    }

    /// <summary>
    /// The device input, one command a line. Paced runs frames of 1/60 s in real time; tests run
    /// them as fast as they go.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// One frame lasts 1/60 s, about 16.67 ms. Wait turns seconds into a whole number of these
        /// frames.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        const string Help = "wait SECONDS | touch began|moved|ended X Y | drag X1 X2 | click NAME [N] | slide NAME VALUE | key NAME | network on|off | focus on|off | show | quit | help";

        /// <summary>
        /// When Paced is false, Frame skips the sleep and steps at once. Each step still advances
        /// the engine by FrameTime.
        /// </summary>
        public bool Paced = true;
        readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// Stopwatch time, in milliseconds, by which the next paced frame should be done. Each
        /// paced frame moves it on by one frame.
        /// </summary>
        double due;

        /// <summary>
        /// The line is split on spaces with empty entries dropped, so extra spacing is harmless,
        /// and a blank line does nothing. A missing argument throws IndexOutOfRangeException, a bad
        /// number throws FormatException and a bad enum name throws ArgumentException. Each of
        /// these, like a failed Find, is printed with the help text, and reading goes on.
        /// </summary>
        public bool Execute(string line)
        {
            string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return true;
            try
            {
                switch (w[0])
                {
                    case "wait": Wait(Float(w[1])); break;
                    case "touch":
                        // The phase name is matched to TouchPhase ignoring case, so "began" and
                        // "Began" both work. One frame is stepped after the touch.
                        Engine.Touch((TouchPhase)Enum.Parse(typeof(TouchPhase), w[1], true), Float(w[2]), Float(w[3]));
                        Frame();
                        break;
                    case "drag":
                        // The three phases each get their own frame at a fixed y of 200. The drag
                        // starts at X1 and ends at X2.
                        Engine.Touch(TouchPhase.Began, Float(w[1]), 200f);
                        Frame();
                        Engine.Touch(TouchPhase.Moved, Float(w[2]), 200f);
                        Frame();
                        Engine.Touch(TouchPhase.Ended, Float(w[2]), 200f);
                        Frame();
                        break;
                    case "click":
                        // N counts from 1 among the shown buttons of that name, in Engine.All
                        // order, so "click Play 3" picks the third.
                        Find<Button>(w[1], w.Length > 2 ? int.Parse(w[2]) : 1).onClick.Invoke();
                        Frame();
                        break;
                    case "slide":
                        Find<Slider>(w[1], 1).value = Float(w[2]);
                        Frame();
                        break;
                    case "key":
                        Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                        Frame();
                        break;
                    case "network":
                        // Any word other than "on" turns the network off. No frame is stepped
                        // here.
                        Engine.Reachability = w[1] == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                        Console.WriteLine("network " + w[1]);
                        break;
                    case "focus":
                        // Going off sends focus false, then pause true. Coming back sends focus
                        // true, then pause false.
                        Engine.SendApplicationEvent("OnApplicationFocus", w[1] == "on");
                        Engine.SendApplicationEvent("OnApplicationPause", w[1] != "on");
                        Frame();
                        break;
                    case "show": Console.Write(Show()); break;
                    case "quit":
                        Engine.SendApplicationEvent("OnApplicationQuit");
                        return false;
                    case "help": Console.WriteLine(Help); break;
                    default: Console.WriteLine("unknown command; " + Help); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is InvalidOperationException)
            {
                Console.WriteLine(e.Message + "; " + Help);
            }
            return true;
        }

        /// <summary>
        /// Invariant culture, so "0.5" parses the same on any machine locale.
        /// </summary>
        static float Float(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        public void Wait(float seconds)
        {
            // Rounds to the nearest frame count: wait 1 gives 60 frames and wait 0.01 gives 1 (0.6
            // rounds up). A zero or negative wait steps none.
            for (int i = Mathf.RoundToInt(seconds / FrameTime); i > 0; i--) Frame();
        }

        void Frame()
        {
            if (Paced)
            {
                // The deadline moves by a fixed frame rather than from now. A frame that runs late
                // shortens the next sleep, so the average stays at 60 frames a second.
                due += FrameTime * 1000.0;
                double ahead = due - clock.Elapsed.TotalMilliseconds;
                // Sleep gets whole milliseconds, truncated. Once the run is more than 250 ms
                // behind, the deadline resets to now, so the frames it missed are not run back to
                // back.
                if (ahead > 0) Thread.Sleep((int)ahead);
                else if (ahead < -250) due = clock.Elapsed.TotalMilliseconds;
            }
            // The engine advances by FrameTime whatever real time has passed, so paced and fast
            // runs step the same way.
            Engine.Step(FrameTime);
        }

        // The Nth shown component of that type on an object of that name.
        static T Find<T>(string name, int n) where T : Component
        {
            // Only objects with that name that are shown and carry T count. Skip(n - 1) then takes
            // the nth, and an n of 0 or less acts as 1.
            T found = Engine.All().Where(go => go.name == name && Shown(go.transform)).Select(go => go.GetComponent<T>()).Where(c => c != null).Skip(n - 1).FirstOrDefault();
            if (found == null) throw new InvalidOperationException("nothing shown is called " + name);
            return found;
        }

        // Active, and not hidden by a zero scale on the way up (the menu hides panels that way).
        public static bool Shown(Transform t)
        {
            // activeInHierarchy already covers inactive parents. The loop then walks from the
            // object up to the root, checking only localScale.x, so a parent scaled to zero hides
            // everything below it.
            if (!t.gameObject.activeInHierarchy) return false;
            for (; t != null; t = t.parent)
                if (t.localScale.x == 0f) return false;
            return true;
        }

        /// <summary>
        /// The screen as text: the scene, the music playing, the texts shown, the notes and the bar.
        /// </summary>
        public static string Show()
        {
            // Music lines are added before the Shown check, so a playing AudioSource is listed
            // even on a hidden object. Texts, notes and the bar appear only when shown, and empty
            // texts are skipped.
            var text = new StringBuilder("scene: " + GameController.Instance._SceneUI + "\n");
            foreach (GameObject go in Engine.All())
            {
                AudioSource audio = go.GetComponent<AudioSource>();
                if (audio != null && audio.isActiveAndEnabled && audio.isPlaying && audio.clip != null) text.Append("  music: " + audio.clip.name + "\n");
                if (!Shown(go.transform)) continue;
                Text t = go.GetComponent<Text>();
                if (t != null && t.enabled && t.text.Length > 0) text.Append("  " + go.name + ": " + t.text.Trim() + "\n");
                // Notes are recognised by the "Node" tag that Scene puts on the note prefab.
                if (go.tag == "Node") text.Append("  note at " + go.transform.position + "\n");
                if (go.name == "BlockBar") text.Append("  bar at " + go.transform.position + "\n");
            }
            return text.ToString();
        }
    }
}
