// The player's command loop for running the game's scripts outside Unity: frames at about 60 a second, driven by commands from standard input.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace StandIn
{
    /// <summary>
    /// One command a line, run between frames. Each command first echoes "> LINE"; what it prints comes next (the
    /// screen's lines, and the log of the frames it spans), and it ends with one line "= RESULT", or "= failed: WHY".
    /// </summary>
    public static class Commands
    {
        private const double FrameSeconds = 1.0 / 60.0;
        private const double MaxDelta = 1.0 / 3.0;
        private const int DragFrames = 10;

        private static readonly ConcurrentQueue<string> _lines = new ConcurrentQueue<string>();
        private static Stopwatch _clock;
        private static double _lastFrame;
        private static bool _quit;

        /// <summary>Runs the player: frames paced at about 60 a second, the next command of standard input between
        /// frames; after the end of the input it goes on until `quit` or Application.Quit, then ends the process.</summary>
        public static void Run()
        {
            var reader = new Thread(ReadInput) { IsBackground = true, Name = "player input" };
            reader.Start();
            IEnumerator command = null;
            Frame();
            while (!_quit && !Player.QuitRequested)
            {
                if (command == null && _lines.TryDequeue(out string line))
                {
                    command = Begin(line);
                }
                if (command != null && !Continue(command))
                {
                    command = null;
                }
                if (_quit || Player.QuitRequested)
                {
                    break;
                }
                Frame();
            }
            if (!_quit)
            {
                Say("= Application.Quit: the player ends");
            }
            Console.Out.Flush();
            Environment.Exit(0);
        }

        /// <summary>Runs one command to its end, stepping the paced frames it spans.</summary>
        public static void Execute(string line)
        {
            IEnumerator command = Begin(line);
            while (Continue(command))
            {
                Frame();
            }
        }

        /// <summary>Runs the command up to its next frame; false when it is over (a failure inside it ends it).</summary>
        private static bool Continue(IEnumerator command)
        {
            try
            {
                return command.MoveNext();
            }
            catch (Exception e)
            {
                Say("= failed: " + e.GetType().Name + ": " + e.Message);
                return false;
            }
        }

        private static void ReadInput()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                _lines.Enqueue(line);
            }
        }

        /// <summary>One frame, at least 1/60 s of real time after the previous one.</summary>
        private static void Frame()
        {
            if (_clock == null)
            {
                _clock = Stopwatch.StartNew();
                _lastFrame = -FrameSeconds;
            }
            double wait = _lastFrame + FrameSeconds - _clock.Elapsed.TotalSeconds;
            if (wait > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            double now = _clock.Elapsed.TotalSeconds;
            float delta = (float)Math.Min(now - _lastFrame, MaxDelta);
            _lastFrame = now;
            Player.Step(delta);
        }

        // Each command is an iterator: every yield lets one frame run.
        private static IEnumerator Begin(string line)
        {
            line = line.Trim();
            if (line.Length == 0)
            {
                yield break;
            }
            Say("> " + line);
            string verb = Split(line, out string rest);
            IEnumerator steps;
            switch (verb)
            {
                case "screen": steps = ScreenCommand(); break;
                case "click": steps = Click(rest); break;
                case "type": steps = TypeCommand(rest); break;
                case "toggle": steps = ToggleCommand(rest); break;
                case "tap": steps = Tap(); break;
                case "drag": steps = Drag(rest); break;
                case "key": steps = Key(rest); break;
                case "wait": steps = Wait(rest); break;
                case "gui": steps = GuiPress(rest); break;
                case "guitype": steps = GuiType(rest); break;
                case "timescale": steps = TimeScale(rest); break;
                case "quit": steps = QuitCommand(); break;
                default: steps = Fail("unknown command \"" + verb + "\" (screen, click, type, toggle, tap, drag, key, wait, gui, guitype, timescale, quit)"); break;
            }
            while (steps.MoveNext())
            {
                yield return null;
            }
        }

        private static IEnumerator ScreenCommand()
        {
            List<string> lines = Screen.Lines();
            foreach (string l in lines)
            {
                Console.WriteLine(l);
            }
            Say("= " + lines.Count + " lines");
            yield break;
        }

        private static IEnumerator Click(string rest)
        {
            string path = Split(rest, out _);
            Button button = Find<Button>(path, out string found, out string why);
            if (button == null)
            {
                Say("= failed: " + why);
                yield break;
            }
            if (!button.enabled || !button.IsInteractable())
            {
                Say("= failed: " + found + " is not interactable");
                yield break;
            }
            if (!Screen.Reachable(button.gameObject))
            {
                Say("= failed: " + found + " is blocked: something above it does not let clicks through");
                yield break;
            }
            Guard(() => button.Press());
            Say("= clicked " + found);
        }

        private static IEnumerator TypeCommand(string rest)
        {
            string path = Split(rest, out string text);
            text = Unquote(text);
            InputField input = Find<InputField>(path, out string found, out string why);
            if (input == null)
            {
                Say("= failed: " + why);
                yield break;
            }
            if (!input.enabled || !input.IsInteractable())
            {
                Say("= failed: " + found + " is not interactable");
                yield break;
            }
            if (!Screen.Reachable(input.gameObject))
            {
                Say("= failed: " + found + " is blocked: something above it does not let clicks through");
                yield break;
            }
            Guard(() =>
            {
                input.text = text;
                input.EndEdit();
            });
            Say("= typed into " + found + ", it holds " + Screen.Quote(input.text));
        }

        private static IEnumerator ToggleCommand(string rest)
        {
            string path = Split(rest, out string state);
            state = state.Trim().ToLowerInvariant();
            if (state != "on" && state != "off")
            {
                Say("= failed: say on or off after the path");
                yield break;
            }
            Toggle toggle = Find<Toggle>(path, out string found, out string why);
            if (toggle == null)
            {
                Say("= failed: " + why);
                yield break;
            }
            if (!toggle.enabled || !toggle.IsInteractable())
            {
                Say("= failed: " + found + " is not interactable");
                yield break;
            }
            if (!Screen.Reachable(toggle.gameObject))
            {
                Say("= failed: " + found + " is blocked: something above it does not let clicks through");
                yield break;
            }
            Guard(() => toggle.isOn = state == "on");
            Say("= " + found + " is " + (toggle.isOn ? "on" : "off"));
        }

        private static IEnumerator Tap()
        {
            Vector2 at = Centre();
            Input.FeedTouch(TouchPhase.Began, at);
            yield return null;
            Input.FeedTouch(TouchPhase.Ended, at);
            yield return null;
            Say("= tapped at " + Point(at));
        }

        private static IEnumerator Drag(string rest)
        {
            string path = Split(rest, out string amount);
            if (!float.TryParse(amount.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float dx))
            {
                Say("= failed: say how many pixels to drag after the path");
                yield break;
            }
            GameObject target = FindObject(path, out string found, out string why);
            if (target == null)
            {
                Say("= failed: " + why);
                yield break;
            }
            Vector2 start = Centre();
            Input.FeedTouch(TouchPhase.Began, start);
            // OnMouseDown here and OnMouseUp at the end go by SendMessage to the object the path
            // names, whatever lies under the touch, and the moving frames send no OnMouseDrag; in
            // Unity they go to the collider under the pointer, which also gets OnMouseDrag on each
            // frame the button is held.
            Input.AfterInput(() => Mouse(target, "OnMouseDown"));
            yield return null;
            for (int i = 1; i <= DragFrames; i++)
            {
                Input.FeedTouch(TouchPhase.Moved, start + new Vector2(dx * i / DragFrames, 0f));
                yield return null;
            }
            Input.FeedTouch(TouchPhase.Ended, start + new Vector2(dx, 0f));
            Input.AfterInput(() => Mouse(target, "OnMouseUp"));
            yield return null;
            Say("= dragged " + found + " by " + dx.ToString(CultureInfo.InvariantCulture) + " px");
        }

        private static IEnumerator Key(string rest)
        {
            string name = rest.Trim();
            if (!Enum.TryParse(name, true, out KeyCode key) || !Enum.IsDefined(typeof(KeyCode), key) || key == KeyCode.None)
            {
                Say("= failed: no key \"" + name + "\" (" + string.Join(", ", Enum.GetNames(typeof(KeyCode))) + ")");
                yield break;
            }
            Input.FeedKey(key);
            yield return null; // down for this frame
            Say("= pressed " + key);
            yield return null; // up on the next

        }

        private static IEnumerator Wait(string rest)
        {
            if (!float.TryParse(rest.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0)
            {
                Say("= failed: say how many seconds to wait");
                yield break;
            }
            double waited = 0;
            int frames = 0;
            while (waited < seconds)
            {
                yield return null;
                waited += Time.unscaledDeltaTime;
                frames++;
            }
            Say("= waited " + waited.ToString("0.00", CultureInfo.InvariantCulture) + " s, " + frames + " frames");
        }

        private static IEnumerator GuiPress(string rest)
        {
            string label = Unquote(rest.Trim());
            if (!GUI.Drawing.Exists(d => d.Kind == "Button" && d.Text == label))
            {
                Say("= failed: OnGUI drew no button " + Screen.Quote(label));
                yield break;
            }
            GUI.Press(label);
            yield return null;
            Say(GUI.Delivered() ? "= pressed OnGUI button " + Screen.Quote(label) : "= failed: the next frame drew no button " + Screen.Quote(label));
        }

        private static IEnumerator GuiType(string rest)
        {
            string number = Split(rest, out string text);
            text = Unquote(text);
            if (!int.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out int field) || field < 1)
            {
                Say("= failed: say the text field's number (1 for the first) and the text");
                yield break;
            }
            if (!GUI.Drawing.Exists(d => d.Field == field))
            {
                Say("= failed: OnGUI drew no text field " + field);
                yield break;
            }
            GUI.Type(field, text);
            yield return null;
            Say(GUI.Delivered() ? "= typed " + Screen.Quote(text) + " into OnGUI text field " + field : "= failed: the next frame drew no text field " + field);
        }

        private static IEnumerator TimeScale(string rest)
        {
            if (!float.TryParse(rest.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float scale) || scale < 0)
            {
                Say("= failed: say a time scale of 0 or more");
                yield break;
            }
            Time.timeScale = scale;
            Say("= Time.timeScale is " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
        }

        private static IEnumerator QuitCommand()
        {
            Say("= quitting");
            Player.Quit();
            _quit = true;
            yield break;
        }

        private static IEnumerator Fail(string why)
        {
            Say("= failed: " + why);
            yield break;
        }

        // ---- finding ----

        /// <summary>The component T on the object whose path is PATH or ends with "/PATH": the only match, or the only visible one.</summary>
        private static T Find<T>(string path, out string found, out string why) where T : Component
        {
            var visible = new List<(T item, string path)>();
            var hidden = new List<string>();
            foreach ((GameObject go, string goPath) in All())
            {
                if (!Matches(goPath, path))
                {
                    continue;
                }
                T item = go.GetComponent<T>();
                if (item == null)
                {
                    continue;
                }
                if (Screen.Visible(go))
                {
                    visible.Add((item, goPath));
                }
                else
                {
                    hidden.Add(goPath);
                }
            }
            found = null;
            why = null;
            if (visible.Count == 1)
            {
                found = visible[0].path;
                return visible[0].item;
            }
            if (visible.Count > 1)
            {
                why = visible.Count + " visible " + typeof(T).Name + "s match \"" + path + "\": " + string.Join(", ", visible.ConvertAll(v => v.path));
            }
            else if (hidden.Count > 0)
            {
                why = hidden[0] + " is not visible";
            }
            else
            {
                why = "no " + typeof(T).Name + " matches \"" + path + "\"";
            }
            return null;
        }

        /// <summary>The object active in the hierarchy whose path is PATH or ends with "/PATH".</summary>
        private static GameObject FindObject(string path, out string found, out string why)
        {
            var matches = new List<(GameObject go, string path)>();
            foreach ((GameObject go, string goPath) in All())
            {
                if (go.activeInHierarchy && Matches(goPath, path))
                {
                    matches.Add((go, goPath));
                }
            }
            found = matches.Count == 1 ? matches[0].path : null;
            why = matches.Count == 0
                ? "no active object matches \"" + path + "\""
                : matches.Count + " objects match \"" + path + "\": " + string.Join(", ", matches.ConvertAll(m => m.path));
            return matches.Count == 1 ? matches[0].go : null;
        }

        private static IEnumerable<(GameObject, string)> All()
        {
            var stack = new Stack<(Transform, string)>();
            var roots = new List<GameObject>(World.Roots());
            for (int i = roots.Count - 1; i >= 0; i--)
            {
                stack.Push((roots[i].transform, roots[i].name));
            }
            while (stack.Count > 0)
            {
                (Transform t, string path) = stack.Pop();
                yield return (t.gameObject, path);
                for (int i = t.childCount - 1; i >= 0; i--)
                {
                    Transform child = t.GetChild(i);
                    stack.Push((child, path + "/" + child.name));
                }
            }
        }

        private static bool Matches(string path, string ending)
        {
            return ending.Length > 0 && (path == ending || path.EndsWith("/" + ending, StringComparison.Ordinal));
        }

        // ---- helpers ----

        private static void Mouse(GameObject target, string message)
        {
            if (target != null)
            {
                Guard(() => target.SendMessage(message, SendMessageOptions.DontRequireReceiver));
            }
        }

        /// <summary>A listener's exception is logged, as Unity's event system logs it, and the player goes on.</summary>
        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static Vector2 Centre()
        {
            return new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        }

        private static string Point(Vector2 p)
        {
            return "(" + p.x.ToString(CultureInfo.InvariantCulture) + ", " + p.y.ToString(CultureInfo.InvariantCulture) + ")";
        }

        /// <summary>The first word (or "quoted words") and the rest of the line after one space.</summary>
        private static string Split(string line, out string rest)
        {
            line = line.TrimStart();
            int end;
            string first;
            if (line.StartsWith("\"", StringComparison.Ordinal) && (end = line.IndexOf('"', 1)) > 0)
            {
                first = line.Substring(1, end - 1);
                end++;
            }
            else
            {
                end = line.IndexOf(' ');
                if (end < 0)
                {
                    end = line.Length;
                }
                first = line.Substring(0, end);
            }
            rest = end < line.Length ? line.Substring(end + 1) : string.Empty;
            return first;
        }

        /// <summary>TEXT as given; one pair of surrounding double quotes is taken off (so "" types nothing).</summary>
        private static string Unquote(string text)
        {
            return text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"' ? text.Substring(1, text.Length - 2) : text;
        }

        private static void Say(string line)
        {
            Console.WriteLine(line);
            Console.Out.Flush();
        }
    }
}
