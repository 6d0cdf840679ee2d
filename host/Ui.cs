// The start program's hands and eyes on the interface: click, slider, gui and show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Ui
    {
        /// <summary>Finds an active object by its path of names from a root, or by its name alone.</summary>
        public static GameObject Find(string path)
        {
            var g = GameObject.Find(path);
            if (g != null) return g;
            return Active().FirstOrDefault(x => PathOf(x).EndsWith("/" + path) || x.name == path)
                ?? throw new ArgumentException("no active object " + path);
        }

        static IEnumerable<GameObject> Active() =>
            UnityEngine.SceneManagement.SceneManager.GetActiveScene().IsValid()
                ? UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                : Enumerable.Empty<GameObject>();

        public static string PathOf(GameObject g)
        {
            var names = new List<string>();
            for (var t = g.transform; t != null; t = t.parent) names.Insert(0, t.name);
            return string.Join("/", names);
        }

        /// <summary>Presses a Button, flips a Toggle, or clicks whatever handles a pointer click there.</summary>
        public static void Click(string path)
        {
            var g = Find(path);
            var handlers = g.GetComponents<IPointerClickHandler>();
            if (handlers.Length == 0) throw new ArgumentException(path + " has nothing to click");
            foreach (var h in handlers) h.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        public static void Slide(string path, float value)
        {
            var slider = Find(path).GetComponent<Slider>() ?? throw new ArgumentException(path + " is no slider");
            slider.value = value;
        }

        /// <summary>Presses an OnGUI button by its label during the next frame.</summary>
        public static void PressGui(string label)
        {
            GUI.pendingClick = label;
            Engine.Step();
            if (GUI.pendingClick != null) Console.WriteLine("no gui button " + label);
            GUI.pendingClick = null;
        }

        /// <summary>Runs the OnGUI pass after each frame, as the engine draws its immediate-mode interface.</summary>
        public static void HookGui() => Engine.AfterFrame += () => { GUI.drawnLabels.Clear(); Engine.Broadcast("OnGUI"); };

        /// <summary>The active interface: scenes, texts, buttons, toggles, sliders, gui labels, then each part's own state.</summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            sb.AppendLine("scenes: " + string.Join(", ", Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount)
                .Select(i => UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name)));
            foreach (var g in Active().OrderBy(PathOf, StringComparer.Ordinal))
            {
                string p = PathOf(g);
                foreach (var c in g.GetComponents<Component>())
                {
                    switch (c)
                    {
                        case Text t when t.enabled && !string.IsNullOrEmpty(t.text): sb.AppendLine("text " + p + ": " + t.text); break;
                        case TMPro.TMP_Text t when t.enabled && !string.IsNullOrEmpty(t.text): sb.AppendLine("text " + p + ": " + t.text); break;
                        case Button b when b.enabled: sb.AppendLine("button " + p + (b.interactable ? "" : " (off)")); break;
                        case Toggle t when t.enabled: sb.AppendLine("toggle " + p + ": " + (t.isOn ? "on" : "off")); break;
                        case Slider s when s.enabled: sb.AppendLine("slider " + p + ": " + s.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)); break;
                    }
                }
            }
            foreach (var l in GUI.drawnLabels) sb.AppendLine("gui " + l);
            ShowParts(sb);
            return sb.ToString().TrimEnd();
        }

        static partial void ShowParts(StringBuilder sb);
    }
}
