// The start: plays Unity's part. It registers the scene "combat" and the prefabs, loads "combat" and runs
// about 30 frames a second in real time, taking the player's typed lines from standard input. It ends
// after the frame in which the game called Application.Quit.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public const float FrameTime = 1f / 30f;
        /// <summary>False runs frames as fast as they come (tests), still letting network messages arrive.</summary>
        public static bool RealTime = true;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double nextFrame;

        /// <summary>
        /// Calls Start once, then alternates between typed lines and frames. A waiting line runs
        /// before the next frame; with no line waiting, one frame runs. Once the game has called
        /// quit, waiting lines are ignored, so the loop ends after the following frame.
        /// </summary>
        public static void Main(string[] args)
        {
            Start();
            // Thread-safe queue between the reader thread and this loop, so a ReadLine that blocks
            // never holds up frames.
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                // At the end of input (ReadLine returns null, e.g. on a closed pipe) a "quit" line
                // is queued, so Run returns false and Main stops instead of running frames
                // forever.
                lines.Add("quit");
            }) { IsBackground = true }.Start();
            while (true)
            {
                if (!EngineDriver.QuitCalled && lines.TryTake(out var line))
                {
                    Console.WriteLine("> " + line);
                    // Run returns false only for "quit", which leaves the loop without running
                    // another frame.
                    if (!Run(line)) break;
                }
                else
                {
                    Frame();
                    if (EngineDriver.QuitCalled) break;
                }
            }
        }

        /// <summary>
        /// Registration comes before loading so that the scene name given to LoadScene already has
        /// its builder and prefabs registered; call this before any Frame.
        /// </summary>
        public static void Start()
        {
            Scene.Register();
            EngineDriver.LoadScene("combat");
        }

        public static void Frame()
        {
            // In real time this sleeps until nextFrame, then sets the next deadline one FrameTime
            // later. The Math.Max stops catch-up bursts: if the loop fell 0.5 s behind, the next
            // deadline becomes now rather than 15 frames in the past.
            if (RealTime)
            {
                double wait = nextFrame - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                nextFrame = Math.Max(nextFrame + FrameTime, clock.Elapsed.TotalSeconds);
            }
            else Thread.Sleep(1);
            EngineDriver.Frame(FrameTime);
        }

        public static void Wait(float seconds)
        {
            // Steps game time in FrameTime units, so Wait(1) runs about 30 frames, Wait(FrameTime)
            // runs one, and zero or a negative value runs none.
            for (float t = 0; t < seconds; t += FrameTime) Frame();
        }

        /// <summary>Runs one typed line; false on quit.</summary>
        public static bool Run(string line)
        {
            // Splits into at most three words, so the third keeps its spaces: "type Chat.Input
            // hello there" gives words[2] = "hello there". Removing empty entries keeps doubled
            // spaces from making blank words.
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            // A blank line does nothing and is not treated as quit.
            if (words.Length == 0) return true;
            // Any failure in a command, such as a missing word (index out of range), a parse error
            // or Find's ArgumentException, is printed, and the loop goes on.
            try
            {
                switch (words[0])
                {
                    case "quit": return false;
                    case "wait": Wait(Number(words[1])); break;
                    case "click": Click(words[1], words.Length > 2 ? words[2] : null); break;
                    case "type": Type(words[1], words.Length > 2 ? words[2] : ""); break;
                    case "set": Set(words[1], words[2]); break;
                    // Holds the key for the given seconds (one frame by default), then releases
                    // it, so press and release fall on separate frames. Enum.Parse is
                    // case-sensitive and needs a KeyCode member name.
                    case "key":
                        var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1]);
                        EngineDriver.SetKey(key, true);
                        Wait(words.Length > 2 ? Number(words[2]) : FrameTime);
                        EngineDriver.SetKey(key, false);
                        break;
                    case "drag": Drag(Number(words[1]), Number(words[2])); break;
                    // Rejoins every word after the command with single spaces to form the filter.
                    case "show": Show(words.Length > 1 ? string.Join(" ", words.Skip(1)) : null); break;
                    default: Console.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("can't do that: " + e.Message);
            }
            return true;
        }

        /// <summary>
        /// Invariant culture, so "0.5" parses the same whatever the machine's locale.
        /// </summary>
        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>
        /// The scene's first component of the type with this name; else, on the object of this name, the
        /// component that has the member.
        /// </summary>
        public static Component Find(string name, string member = null) =>
            EngineDriver.Objects.SelectMany(o => o.GetComponents<Component>()).FirstOrDefault(c => c.GetType().Name == name)
            ?? EngineDriver.Objects.Where(o => o.name == name).SelectMany(o => o.GetComponents<Component>())
                   .FirstOrDefault(c => member != null && c.GetType().GetMember(member, BindingFlags.Instance | BindingFlags.Public).Length > 0)
            ?? throw new ArgumentException("no " + name + " in the scene");

        /// <summary>What a button does: calls the public method on the scene's component of that type.</summary>
        public static void Click(string target, string arg)
        {
            // The target is "Type.Method". A target without a dot has no parts[1] and throws,
            // which Run reports. The method name also goes to Find as the member, so an object
            // name can stand in for a type name.
            var parts = target.Split('.');
            var c = Find(parts[0], parts[1]);
            // Picks the public instance method with that name whose parameter count matches: none
            // without an argument, one with an argument. Overloads of any other arity are skipped.
            var m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(x => x.Name == parts[1] && x.GetParameters().Length == (arg == null ? 0 : 1))
                    ?? throw new ArgumentException(parts[0] + " has no button " + parts[1]);
            // A null argument array invokes the parameterless method; otherwise the single
            // argument is converted to the parameter's type.
            object[] args = arg == null ? null : new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
            // Exceptions thrown inside the method arrive wrapped in TargetInvocationException;
            // they are unwrapped and printed here, so the message names the game's own exception.
            try
            {
                var result = m.Invoke(c, args);
                // A returned IEnumerator is started as a coroutine on the same component, so its
                // steps run over later frames. On a component that is not a MonoBehaviour it is
                // not started.
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message); }
        }

        /// <summary>
        /// Parses only int, float and bool (bool.Parse takes "true" or "false" in any case); any
        /// other parameter type receives the text as typed.
        /// </summary>
        static object Convert(string s, System.Type t)
        {
            if (t == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
            if (t == typeof(float)) return Number(s);
            if (t == typeof(bool)) return bool.Parse(s);
            return s;
        }

        /// <summary>Types into the UILabel or UIInput that the field holds, or moves its bar or slider to the value (0 to 1).</summary>
        public static void Type(string target, string text)
        {
            var parts = target.Split('.');
            var c = Find(parts[0], parts[1]);
            // A field that is missing and a field holding null give the same "has no field" error.
            var value = c.GetType().GetField(parts[1])?.GetValue(c) ?? throw new ArgumentException(parts[0] + " has no field " + parts[1]);
            if (value is UILabel label) label.text = text;
            else if (value is UIInput input) input.value = text;
            else if (value is UIScrollBar bar) bar.value = Math.Clamp(Number(text), 0f, 1f);
            else if (value is UISlider slider) slider.value = Math.Clamp(Number(text), 0f, 1f);
            else throw new ArgumentException(target + " is not a text field, bar or slider");
        }

        /// <summary>The inspector's part: points an object field at the active object of that name.</summary>
        public static void Set(string target, string objectName)
        {
            var parts = target.Split('.');
            var c = Find(parts[0], parts[1]);
            var field = c.GetType().GetField(parts[1]) ?? throw new ArgumentException(parts[0] + " has no field " + parts[1]);
            // Only an active object matches, and the first one in EngineDriver.Objects order wins
            // when several share the name.
            var o = EngineDriver.Objects.FirstOrDefault(x => x.name == objectName && x.activeInHierarchy) ?? throw new ArgumentException("no active " + objectName + " in the scene");
            // A GameObject field gets the object itself. Any other field type gets that object's
            // component of the field's type, and the command fails if the object has none.
            field.SetValue(c, field.FieldType == typeof(GameObject) ? o : (object)(o.GetComponent(field.FieldType) ?? throw new ArgumentException(objectName + " has no " + field.FieldType.Name)));
        }

        /// <summary>Drags a finger across the look area: began, moved in steps, ended.</summary>
        public static void Drag(float dx, float dy)
        {
            // Starts three quarters across and half way up; on a 1920×1080 screen that is (1440,
            // 540).
            var start = new Vector2(Screen.width * 0.75f, Screen.height * 0.5f);
            EngineDriver.SetTouches(new Touch { position = start, phase = TouchPhase.Began });
            Frame();
            // Ten Moved steps of a tenth each: with dx = 100, x goes 1450, 1460 … 1540. With Began
            // and Ended, the drag spans 12 frames.
            for (int i = 1; i <= 10; i++)
            {
                EngineDriver.SetTouches(new Touch { position = new Vector2(start.x + dx * i / 10, start.y + dy * i / 10), phase = TouchPhase.Moved });
                Frame();
            }
            EngineDriver.SetTouches(new Touch { position = new Vector2(start.x + dx, start.y + dy), phase = TouchPhase.Ended });
            Frame();
            // Clears the touches, so frames after the drag see no finger.
            EngineDriver.SetTouches();
        }

        /// <summary>
        /// Slash-joined names from the root down, built by recursing through parents, e.g.
        /// "UI_HUDCombat/MovePad/Stick".
        /// </summary>
        static string Path(GameObject o) => o.transform.parent == null ? o.name : Path(o.transform.parent.gameObject) + "/" + o.name;

        /// <summary>Prints the screen: active labels with text, chat lines, the OnGUI labels, active objects whose name holds the text, the characters.</summary>
        public static void Show(string filter)
        {
            // One snapshot of the active objects, shared by every section below.
            var live = EngineDriver.Objects.Where(o => o.activeInHierarchy).ToList();
            foreach (var o in live)
            {
                var label = o.GetComponent<UILabel>();
                // A label is printed only if it has text and, when a filter is given, its path or
                // its text contains the filter (case-sensitive). Newlines print as " | " so each
                // label stays on one line.
                if (label != null && !string.IsNullOrEmpty(label.text) && (filter == null || Path(o).Contains(filter) || label.text.Contains(filter)))
                    Console.WriteLine("label " + Path(o) + ": " + label.text.Replace("\n", " | "));
            }
            // Chat lines and OnGUI labels are printed whatever the filter.
            foreach (var list in live.Select(o => o.GetComponent<UITextList>()).Where(l => l != null))
                foreach (var line in list.lines) Console.WriteLine("chat " + line);
            foreach (var label in EngineDriver.GuiLabels) Console.WriteLine("gui " + label);
            // Positions of objects matched by name are printed only when a filter is given.
            if (filter != null)
                foreach (var o in live.Where(o => o.name.Contains(filter)))
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "object {0} at ({1:0.00}, {2:0.00}, {3:0.00})", Path(o), o.transform.position.x, o.transform.position.y, o.transform.position.z));
            foreach (var o in live)
            {
                // Every active object with a PlayerController_Z is printed as a character, and the
                // one whose PhotonView is mine is marked "(you)".
                var pc = o.GetComponent<PlayerController_Z>();
                if (pc == null) continue;
                var p = o.transform.position;
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "character {0} {1} hp {2}/{3} at ({4:0.00}, {5:0.00}, {6:0.00}) facing {7:0.00}{8}",
                    pc.PlayerName_S, pc.PlayerTag, pc.CurHP, pc.MaxHP, p.x, p.y, p.z, o.transform.eulerAngles.y, pc.PV.isMine ? " (you)" : ""));
            }
            // Only monsters whose Alive is true are listed.
            foreach (var m in live.Select(o => o.GetComponent<Monster>()).Where(m => m != null && m.Alive))
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "monster {0} {1} hp {2}/{3} at ({4:0.0}, {5:0.0}, {6:0.0})",
                    m.name, m.monsterstate, m.CurHP, m.MaxHP, m.transform.position.x, m.transform.position.y, m.transform.position.z));
        }
    }
}
