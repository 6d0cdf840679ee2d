// The start program's typed commands: frames, key, axis, click, slider, gui, focus, show, quit.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Host
{
    public static class Commands
    {
        /// <summary>
        /// Invariant culture, so "0.5" parses the same in every locale. A bad number throws and is
        /// reported as a failed command.
        /// </summary>
        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>Runs one command line; false on quit.</summary>
        public static bool Run(string line)
        {
            var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and "#" lines do nothing and keep the loop going.
            if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
            // Everything after the command word, inner spaces kept: "click Start Button" gives
            // "Start Button".
            string rest = line.Trim().Substring(parts[0].Length).Trim();
            try
            {
                switch (parts[0])
                {
                    case "frames": Engine.Frames(parts.Length > 1 ? int.Parse(parts[1]) : 1); break;
                    case "key":
                        // The count is both how long the key is held and how many frames run; it
                        // defaults to 1.
                        Input.PressKey(parts[1], parts.Length > 2 ? int.Parse(parts[2]) : 1);
                        Engine.Frames(parts.Length > 2 ? int.Parse(parts[2]) : 1);
                        break;
                    case "axis":
                        // An axis name may hold spaces ("Mouse X"): the value and the frame count are read from the end.
                        int n = parts.Length > 3 && int.TryParse(parts[parts.Length - 1], out int frames) && float.TryParse(parts[parts.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? frames : 0;
                        // For "axis Mouse X 0.5 10" the name is "Mouse X", the value 0.5 and the
                        // count 10. "axis Mouse X 1" has no count, so its last word is the value.
                        int valueAt = parts.Length - 1 - (n > 0 ? 1 : 0);
                        Input.SetAxis(string.Join(" ", parts, 1, valueAt - 1), F(parts[valueAt]), n);
                        // At least one frame runs, even with no count.
                        Engine.Frames(Math.Max(n, 1));
                        break;
                    case "click": Ui.Click(rest); Engine.Step(); break;
                    case "slider":
                        // The last word is the value and everything before it is the name. A line
                        // with no space fails and is reported.
                        Ui.Slide(rest.Substring(0, rest.LastIndexOf(' ')), F(parts[parts.Length - 1]));
                        Engine.Step();
                        break;
                    case "gui": Ui.PressGui(rest); break;
                    case "focus":
                        bool focus = bool.Parse(parts[1]);
                        // Focus and the opposite pause state are both sent, then one step runs.
                        Engine.Broadcast("OnApplicationFocus", focus);
                        Engine.Broadcast("OnApplicationPause", !focus);
                        Engine.Step();
                        break;
                    case "show": Console.WriteLine(Ui.Show()); break;
                    case "quit": return false;
                    default: Console.WriteLine("unknown command: " + parts[0]); break;
                }
            }
            catch (Exception e) when (!(e is OutOfMemoryException))
            {
                // Any failure except running out of memory is printed, and the loop goes on.
                Console.WriteLine("command failed: " + e.Message);
            }
            // A command that starts the application quitting also ends the loop.
            return !Application.quitting;
        }
    }
}
