// The start of the app, as a Unity player would start it: it makes what the first scene holds
// (the LogicState component on a root object, UIViewRoot on the canvas object of that name), then
// runs frames about 30 times a second. The person's input comes on standard input, one command a line:
//   wait SECONDS | click PATH | type PATH TEXT | toggle PATH on|off | slide PATH VALUE | tree [PATH] | quit
//   key NAME down|up (a KeyCode name) | mouse BUTTON down|up (0, 1, 2) | axis NAME VALUE
//   press PATH down|up (a press held on an object; a slider held keeps its slide until up)
//   robot KEY JSON (the robot changes a value by itself) | robot KEY (prints the value it holds);
//   KEY is a BRIRERELKeys name or a wire id (0x05000033 or decimal); piped input's first robot KEY JSON
//   lines are the robot as it is before the app starts (it connects as the app starts)
//   page MESSAGE (the open web page sends MESSAGE, e.g. control://uploadFeedbackLogFile?cb_id=1&order_id=2)
// A path may hold spaces; type's path is quoted ("...") when it does.
// Paths are object names from a root object ("UIViewRoot/ViewMenu/..."). At the end of input it quits.
// Unless BRIREREL_WEB_STANDIN names a server, the local web stand-in is started here on a free port.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Runtime.InteropServices;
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

            double waitUntil = 0;
            string first = null;
            while (Console.IsInputRedirected && (first = Console.In.ReadLine()) != null && first.StartsWith("robot ") && first.Trim().Split(' ').Length > 2)
                Run(first, ref waitUntil);

            var canvas = new GameObject("UIViewRoot", typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            canvas.AddComponent<UI.UIViewRoot>();
            new GameObject("LogicRoot").AddComponent<LOGIC.LogicState>();

            var commands = new BlockingCollection<string>();
            if (first != null) commands.Add(first);
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) commands.Add(line);
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();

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

        // The robot stand-in's own side (stubs/native/unitybridge.c), not the bridge.
        [DllImport("unitybridge")] private static extern void StandInRobotSet(uint key, string json);
        [DllImport("unitybridge")] private static extern IntPtr StandInRobotGet(uint key);
        [DllImport("libc")] private static extern void free(IntPtr p);

        private static uint RobotKey(string name)
        {
            if (name.StartsWith("0x")) return uint.Parse(name.Substring(2), NumberStyles.HexNumber);
            if (uint.TryParse(name, out var id)) return id;
            return BRIRERELKeyHelper.GetKeyValueByKey(Enum.Parse<BRIRERELKeys>(name));
        }

        private static string RobotValue(uint key)
        {
            var json = StandInRobotGet(key);
            if (json == IntPtr.Zero) return "(none)";
            var text = Marshal.PtrToStringUTF8(json);
            free(json);
            return text;
        }

        /// <summary>Runs one command; false for quit. A path may hold spaces ("Scroll View/..."): a
        /// command's last word is its value, and type's path is quoted ("...") when it holds one.</summary>
        private static bool Run(string command, ref double waitUntil)
        {
            var line = command.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            int space = line.IndexOf(' ');
            string name = space < 0 ? line : line.Substring(0, space), rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            int last = rest.LastIndexOf(' ');
            string head = last < 0 ? rest : rest.Substring(0, last).Trim().Trim('"'), value = last < 0 ? "" : rest.Substring(last + 1);
            try
            {
                switch (name)
                {
                    case "wait": waitUntil = Time.realtimeSinceStartup + double.Parse(rest, CultureInfo.InvariantCulture); break;
                    case "click": Host.Click(rest.Trim('"')); break;
                    case "type":
                        int end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : rest.IndexOf(' ');
                        string path = end < 0 ? rest.Trim('"') : rest.Substring(0, end).Trim('"');
                        Host.Type(path, end < 0 ? "" : rest.Substring(end + 1).TrimStart());
                        break;
                    case "toggle": Host.Toggle(head, value == "on"); break;
                    case "slide": Host.Slide(head, float.Parse(value, CultureInfo.InvariantCulture)); break;
                    case "tree": Console.Out.Write(Host.Tree(rest.Length > 0 ? rest : null)); break;
                    case "press": Host.Press(head, value == "down"); break;
                    case "key": Host.Key(head, value == "down"); break;
                    case "mouse": Host.Mouse(int.Parse(head, CultureInfo.InvariantCulture), value == "down"); break;
                    case "axis": Host.Axis(head, float.Parse(value, CultureInfo.InvariantCulture)); break;
                    case "robot":
                        int keyEnd = rest.IndexOf(' ');
                        if (keyEnd > 0) StandInRobotSet(RobotKey(rest.Substring(0, keyEnd)), rest.Substring(keyEnd + 1).Trim());
                        else Console.Out.WriteLine(rest + " " + RobotValue(RobotKey(rest)));
                        break;
                    case "page":
                        if (!WebViewObject.Page(command.Trim().Substring(4).Trim())) Console.Out.WriteLine("error: no web page open");
                        break;
                    case "quit": return false;
                    default: Console.Out.WriteLine("error: unknown command " + name); break;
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
