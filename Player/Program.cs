// The start of the app, as a Unity player would start it: it makes what the first scene holds
// (the LogicState component on a root object, UIViewRoot on the canvas object of that name), then
// runs frames about 30 times a second. The person's input comes on standard input, one command a line:
//   wait SECONDS | click PATH | type PATH TEXT | toggle PATH on|off | slide PATH VALUE | tree [PATH] | quit
//   key NAME down|up (a KeyCode name) | mouse BUTTON down|up (0, 1, 2) | axis NAME VALUE
// Paths are object names from a root object ("UIViewRoot/ViewMenu/..."). At the end of input it quits.
// Unless BRIREREL_WEB_STANDIN names a server, the local web stand-in is started here on a free port.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace BRIREREL.Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("BRIREREL_WEB_STANDIN")))
            {
                var server = BRIREREL.Server.WebStandIn.Start("--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning");
                Environment.SetEnvironmentVariable("BRIREREL_WEB_STANDIN", BRIREREL.Server.WebStandIn.BaseUrl(server));
            }

            // Tree() shows on the root object the start-up state machine's current state and how many
            // systems run.
            var machine = typeof(LOGIC.LogicRoot).GetField("mStateMachine", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Host.Describe<LOGIC.LogicRoot>(root => "state " + ((global::Base.TOOL.StateMachine<LOGIC.LogicRoot>)machine.GetValue(root))?.CurrentStateKey());
            var systems = typeof(LOGIC.SystemManager).GetField("mSystemList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Host.Describe<LOGIC.SystemManager>(manager => ((System.Collections.IList)systems.GetValue(manager)).Count + " systems running");

            var canvas = new GameObject("UIViewRoot", typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            canvas.AddComponent<UI.UIViewRoot>();
            new GameObject("LogicRoot").AddComponent<LOGIC.LogicState>();

            var commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

            double waitUntil = 0;
            while (!Host.QuitRequested)
            {
                Host.Step();
                if (Time.realtimeSinceStartup < waitUntil) continue;
                if (commands.TryTake(out var command))
                {
                    if (!Run(command, ref waitUntil)) break;
                }
                else if (commands.IsCompleted) break;
            }
            Host.Shutdown();
            return 0;
        }

        /// <summary>Runs one command; false for quit.</summary>
        private static bool Run(string command, ref double waitUntil)
        {
            var parts = command.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            // A path holding spaces is written in double quotes: click "UIViewRoot/X/Scroll View/Item".
            var quoted = System.Text.RegularExpressions.Regex.Match(command.Trim(), "^(\\S+)\\s+\"([^\"]*)\"\\s*(.*)$");
            if (quoted.Success) parts = quoted.Groups[3].Length > 0 ? new[] { quoted.Groups[1].Value, quoted.Groups[2].Value, quoted.Groups[3].Value } : new[] { quoted.Groups[1].Value, quoted.Groups[2].Value };
            if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
            try
            {
                switch (parts[0])
                {
                    case "wait": waitUntil = Time.realtimeSinceStartup + double.Parse(parts[1], CultureInfo.InvariantCulture); break;
                    case "click": Host.Click(parts[1]); break;
                    case "type": Host.Type(parts[1], parts.Length > 2 ? parts[2] : ""); break;
                    case "toggle": Host.Toggle(parts[1], parts[2] == "on"); break;
                    case "slide": Host.Slide(parts[1], float.Parse(parts[2], CultureInfo.InvariantCulture)); break;
                    case "tree": Console.Out.Write(Host.Tree(parts.Length > 1 ? parts[1] : null)); break;
                    case "key": Host.Key(parts[1], parts[2] == "down"); break;
                    case "mouse": Host.Mouse(int.Parse(parts[1], CultureInfo.InvariantCulture), parts[2] == "down"); break;
                    case "axis":
                        // An axis name may hold a space ("Mouse X"): the value is the last word.
                        var axis = command.Trim().Substring(4).Trim();
                        Host.Axis(axis.Substring(0, axis.LastIndexOf(' ')).Trim(), float.Parse(axis.Substring(axis.LastIndexOf(' ') + 1), CultureInfo.InvariantCulture));
                        break;
                    case "quit": return false;
                    default: Console.Out.WriteLine("error: unknown command " + parts[0]); break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException || e is InvalidOperationException)
            {
                Console.Out.WriteLine("error: " + e.Message);
            }
            Console.Out.Flush();
            return true;
        }
    }
}
