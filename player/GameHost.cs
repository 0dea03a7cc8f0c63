// The host's part of the device (what Unity's player did around the game): settings, the game server,
// the scenes, the typed commands and the printed screen. Used by Program and by the tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Backend;
using Player.Scenes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Settings read once by GameHost.Start. A null field there picks a default rather than
    /// failing.
    /// </summary>
    public sealed class HostOptions
    {
        /// <summary>
        /// Start makes this absolute and creates it. The in-process server keeps its files in its
        /// "backend" subfolder, and null falls back to "playerdata".
        /// </summary>
        public string DataDir = "playerdata";
        public string ServerUrl;        // null: start the backend stand-in in-process (<DataDir>/backend)
        public string FacebookFile;     // null: the default stand-in account
        /// <summary>
        /// Package names. Start trims each one and drops blank ones, so " pkg.one, ,pkg.two" from a
        /// comma split yields "pkg.one" and "pkg.two". A null is treated as empty.
        /// </summary>
        public IEnumerable<string> Apps = new string[0];
    }

    /// <summary>
    /// Static state for one running game at a time. Start must run before Command or Screen has a
    /// scene to act on, and Stop undoes what Start set up.
    /// </summary>
    public static class GameHost
    {
        /// <summary>
        /// Prefix that Start looks for in the BestHTTPScript SERVER_URL_ fields. Only values
        /// beginning with it are rebased onto ServerUrl, and anything else is left untouched.
        /// </summary>
        const string ServerPrefix = "https://backend.puzzlegame.example/";
        /// <summary>
        /// Set only when Start launched the server in-process. It stays null when a ServerUrl was
        /// given.
        /// </summary>
        static BackendServer server;

        /// <summary>
        /// Command writes its replies and the screen dump here. Screen itself only returns the
        /// text, so callers such as tests can redirect this writer.
        /// </summary>
        public static TextWriter Out = Console.Out;
        /// <summary>
        /// Always ends with "/", so paths can be appended directly.
        /// </summary>
        public static string ServerUrl { get; private set; }

        public static void Start(HostOptions o)
        {
            // Stopping first lets a second Start tell the previous game to quit and dispose its
            // server before the engine state is reset.
            Stop();
            EngineLoop.Reset();
            // A null DataDir falls back to the same default as HostOptions. The path is made
            // absolute before it becomes EngineLoop.DataPath.
            string data = Path.GetFullPath(o.DataDir ?? "playerdata");
            Directory.CreateDirectory(data);
            EngineLoop.DataPath = data;
            EngineLoop.NetworkOn = true;
            // The default account file is resolved against the program's own directory, not the
            // working directory.
            Facebook.Unity.FB.AccountFile = o.FacebookFile != null ? Path.GetFullPath(o.FacebookFile)
                : Path.Combine(AppContext.BaseDirectory, "Facebook", "account.json");
            // Cleared so a restart does not keep the previous run's package list.
            AndroidDevice.InstalledApps.Clear();
            foreach (string a in o.Apps ?? new string[0]) if (a.Trim().Length > 0) AndroidDevice.InstalledApps.Add(a.Trim());

            // When a URL is given, server stays null from the Stop above, and no local server
            // runs.
            if (o.ServerUrl == null) server = BackendServer.Start(Path.Combine(data, "backend"));
            string url = o.ServerUrl ?? server.Url;
            // Without the slash, appending "graph/" or a field's path would glue it onto the last
            // segment.
            if (!url.EndsWith("/")) url += "/";
            ServerUrl = url;
            // Rewrites every public static string field named SERVER_URL_… whose value starts with
            // ServerPrefix, keeping its tail. A field holding ServerPrefix + "api/login" becomes
            // url + "api/login".
            foreach (FieldInfo f in typeof(BestHTTPScript).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (f.Name.StartsWith("SERVER_URL_") && f.GetValue(null) is string s && s.StartsWith(ServerPrefix))
                    f.SetValue(null, url + s.Substring(ServerPrefix.Length));
            }
            Facebook.Unity.FB.GraphBase = url + "graph/";

            // Scenes are registered before the splash is loaded by name. One frame then runs so
            // the first command already sees a started splash.
            EngineLoop.RegisterScene(SplashScene.Name, SplashScene.Build);
            EngineLoop.RegisterScene(MainScene.Name, MainScene.Build);
            EngineLoop.LoadScene(SplashScene.Name);
            EngineLoop.RunFrame();
        }

        // The program ends (or starts the game anew): the game hears that it quits, the server stops.
        public static void Stop()
        {
            // The game is told first, while the in-process server is still up.
            EngineLoop.SendQuit();
            if (server != null) server.Dispose();
            // Cleared so a second Stop does not dispose it again, and a later Start with a given
            // URL does not keep it.
            server = null;
        }

        // One typed command; one frame runs after it.
        public static void Command(string line)
        {
            // A null separator splits on whitespace. The limit of 2 keeps everything after the
            // verb in one piece, so "type Name hello world" gives "type" and "Name hello world".
            string[] w = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            // A blank line does nothing, not even a frame.
            if (w.Length == 0) return;
            string arg = w.Length > 1 ? w[1].Trim() : "";
            // The verb is matched case-insensitively, but arg keeps its case because object paths
            // and typed text depend on it.
            switch (w[0].ToLowerInvariant())
            {
                case "screen":
                    Out.Write(Screen());
                    break;
                case "click":
                    // Missing and inactive objects are only reported. The frame at the end still
                    // runs.
                    GameObject go = EngineLoop.Find(arg);
                    if (go == null) Out.WriteLine("no object: " + arg);
                    else if (!go.activeInHierarchy) Out.WriteLine("not shown: " + arg);
                    else Touch(go, arg);
                    break;
                case "type":
                    // The first word is the field's path and the rest is the text, spaces
                    // included. With no text the field is emptied.
                    string[] pt = arg.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
                    GameObject field = pt.Length > 0 ? EngineLoop.Find(pt[0]) : null;
                    InputField input = field != null && field.activeInHierarchy ? field.GetComponent<InputField>() : null;
                    // The field must be active, carry an InputField and be interactable.
                    if (input == null || !input.IsInteractable()) Out.WriteLine("no text field: " + arg);
                    else input.text = pt.Length > 1 ? pt[1] : "";
                    break;
                case "drag":
                    Drag(arg);
                    break;
                case "key":
                    // Key names ignore case, so "escape" parses as KeyCode.Escape.
                    if (Enum.TryParse(arg, true, out KeyCode k)) EngineLoop.KeyDown(k);
                    else Out.WriteLine("no key: " + arg);
                    break;
                case "wait":
                    // InvariantCulture makes "0.5" parse the same whatever the machine's locale.
                    if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float s)) EngineLoop.RunSeconds(s);
                    else Out.WriteLine("wait SECONDS");
                    break;
                case "network":
                    // Anything other than "off" in any casing, including an empty argument, turns
                    // the network on.
                    EngineLoop.NetworkOn = arg.ToLowerInvariant() != "off";
                    break;
                // Returns without a frame. Program's loop stops on an exact "quit" before calling
                // Command, so this case catches other spellings such as "QUIT".
                case "quit":
                    return;
                default:
                    Out.WriteLine("unknown command: " + w[0] + " (screen, click PATH, type PATH TEXT, drag X,Y X,Y ..., key NAME, wait SECONDS, network on|off, quit)");
                    return;
            }
            // Runs after every known command except quit, even one that only printed an error.
            EngineLoop.RunFrame();
        }

        // A finger on the centre of go: the topmost raycast target there gets the touch, through the
        // object that handles it; says so when that is not what was named.
        static void Touch(GameObject go, string arg)
        {
            // Hit-tests the UI at the screen centre of go, as a real finger would, so anything
            // covering go intercepts the touch.
            Graphic hit = EngineLoop.RaycastUI(Pos(go.transform, go.transform as RectTransform));
            // Both sides are compared by the object that handles the event, falling back to the
            // object itself. A hit on a button's child label therefore counts as the button.
            GameObject want = EngineLoop.Handler(go) ?? go, got = hit == null ? null : EngineLoop.Handler(hit.gameObject) ?? hit.gameObject;
            // Only a warning: whatever was hit is still clicked.
            if (got != want) Out.WriteLine("touched " + (got == null ? "nothing" : PathOf(got)) + " instead of " + arg);
            // Nothing is clicked when no raycast target lies under the point.
            if (hit != null) EngineLoop.Click(hit.gameObject);
        }

        // Press at the first point, move through the others a few frames each, release at the last.
        static void Drag(string arg)
        {
            List<Vector2> pts = new List<Vector2>();
            // Points are whitespace-separated "x,y" pairs in screen pixels.
            foreach (string p in arg.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] xy = p.Split(',');
                // One malformed point aborts the whole drag before any press happens.
                if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                    || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                {
                    Out.WriteLine("drag X,Y X,Y ...");
                    return;
                }
                pts.Add(new Vector2(x, y));
            }
            // An empty argument sends nothing.
            if (pts.Count == 0) return;
            // For "100,200 300,400": press at (100,200) and run 3 frames, move to (300,400) and
            // run 3 frames, then release at (300,400). Command adds one more frame.
            EngineLoop.Press(pts[0]);
            EngineLoop.RunFrames(3);
            for (int i = 1; i < pts.Count; i++)
            {
                EngineLoop.Move(pts[i]);
                EngineLoop.RunFrames(3);
            }
            EngineLoop.Release(pts[pts.Count - 1]);
        }

        // What is shown: each visible Text with its path, screen position and text, each clickable object
        // with its path, colour (when not white) and whether it is interactable, each slider with its value
        // and range, and each other visible Image with its path, position, size, sprite, colour (when not
        // white) and fill (when filled). Only the canvas is drawn; objects shrunk to nothing, masked away,
        // transparent or off the screen are not shown.
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder("== screen at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s\n");
            List<string[]> paths = Paths();
            // Only root objects named "Canvas" are listed. The starting clip is the whole 1242 x
            // 2208 screen.
            foreach (GameObject root in EngineLoop.AllObjects())
                if (root.transform.parent == null && root.name == "Canvas") Walk(root, sb, paths, new Rect(0f, 0f, 1242f, 2208f));
            return sb.ToString();
        }

        static void Walk(GameObject go, StringBuilder sb, List<string[]> paths, Rect clip)
        {
            // An inactive object hides its whole subtree, children included.
            if (!go.activeInHierarchy) return;
            Transform t = go.transform;
            // A near-zero scale on either axis hides the subtree, since its contents would have no
            // size.
            if (Mathf.Abs(t.localScale.x) < 1e-3f || Mathf.Abs(t.localScale.y) < 1e-3f) return;
            RectTransform rt = t as RectTransform;
            Mask mask = go.GetComponent<Mask>();
            // An enabled Mask narrows the clip to the overlap of its screen rect and the current
            // clip. With a clip of x 0..1242 and a mask spanning 1000..1500, x becomes 1000..1242.
            if (mask != null && mask.enabled && rt != null)
            {
                // Both opposite corners are mapped and ordered with Min and Max, so a flipped
                // scale still gives a proper rect.
                Vector2 a = Screen(t.TransformPoint(rt.rect.xMin, rt.rect.yMin, 0f)), b = Screen(t.TransformPoint(rt.rect.xMax, rt.rect.yMax, 0f));
                float x0 = Mathf.Max(clip.xMin, Mathf.Min(a.x, b.x)), y0 = Mathf.Max(clip.yMin, Mathf.Min(a.y, b.y));
                clip = new Rect(x0, y0, Mathf.Min(clip.xMax, Mathf.Max(a.x, b.x)) - x0, Mathf.Min(clip.yMax, Mathf.Max(a.y, b.y)) - y0);
                // Anything narrower than a pixel hides the subtree.
                if (clip.width < 1f || clip.height < 1f) return;
            }

            Vector2 at = Pos(t, rt);
            // Only the centre is tested, so a partly clipped object still shows. Children are
            // walked even when their parent is off screen.
            bool onScreen = at.x >= clip.xMin && at.x <= clip.xMax && at.y >= clip.yMin && at.y <= clip.yMax;
            string line = PathOf(go, paths) + " " + Show(at);
            Text text = go.GetComponent<Text>();
            // Needs non-empty text with alpha above 0.01. Newlines are escaped so every entry
            // stays on one output line.
            if (onScreen && text != null && text.enabled && text.text.Length > 0 && text.color.a > 0.01f)
                sb.Append("text   ").Append(line).Append(" \"").Append(text.text.Replace("\n", "\\n")).Append("\"\n");

            Graphic g = go.GetComponent<Graphic>();
            Selectable sel = go.GetComponent<Selectable>();
            EventTrigger et = go.GetComponent<EventTrigger>();
            // A disabled Graphic suppresses everything below but not the Text above. The branch
            // order means a button's own Image is listed as the button, never also as an image.
            if (onScreen && (g == null || g.enabled))
            {
                if (sel is Button || sel is Toggle)
                {
                    // A disabled Button or Toggle prints nothing at all, not even as an image.
                    if (sel.enabled)
                    {
                        sb.Append(sel is Button ? "button " : "toggle ").Append(line);
                        if (sel is Toggle tg) sb.Append(tg.isOn ? " on" : " off");
                        if (g != null) sb.Append(Colour(g.color));
                        sb.Append(sel.IsInteractable() ? " interactable\n" : " not-interactable\n");
                    }
                }
                else if (sel is Slider sl)
                    sb.Append("slider ").Append(line).Append(' ').Append(sl.value.ToString("0.00", CultureInfo.InvariantCulture)).Append(" of ")
                      .Append(sl.minValue.ToString(CultureInfo.InvariantCulture)).Append("..").Append(sl.maxValue.ToString(CultureInfo.InvariantCulture)).Append('\n');
                else if (et != null && et.enabled)
                    sb.Append("touch  ").Append(line).Append(" interactable\n");
                else if (g is Image img && img.color.a > 0.01f && Size(rt) is Vector2 size && size.x >= 1 && size.y >= 1)
                {
                    sb.Append("image  ").Append(line).Append(' ').Append((int)size.x).Append('x').Append((int)size.y)
                      .Append(" \"").Append(Art(img.overrideSprite)).Append('"');
                    sb.Append(Colour(img.color));
                    if (img.type == Image.Type.Filled) sb.Append(" fill ").Append(img.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
                    sb.Append('\n');
                }
            }
            // Children are visited in transform order and carry the narrowed clip.
            foreach (Transform c in t) Walk(c.gameObject, sb, paths, clip);
        }

        static string Colour(Color c)
        {
            // Prints nothing for white. Otherwise it prints r,g,b,a to two decimals, e.g. " colour
            // 1.00,0.50,0.00,1.00".
            return c == Color.white ? "" : " colour " + string.Join(",", new[] { c.r, c.g, c.b, c.a }.Select(v => v.ToString("0.00", CultureInfo.InvariantCulture)));
        }

        // Its size on the screen, in whole pixels.
        static Vector2 Size(RectTransform rt)
        {
            // lossyScale includes every parent's scale, and Abs ignores flips. A 300-wide rect at
            // lossy scale 0.6 prints 180.
            Vector3 s = rt.lossyScale;
            return new Vector2(Mathf.RoundToInt(rt.rect.width * Mathf.Abs(s.x)), Mathf.RoundToInt(rt.rect.height * Mathf.Abs(s.y)));
        }

        // What a sprite shows: its picture's name (a bundled avatar), else its own (the player's blank art),
        // else a downloaded picture of that size.
        static string Art(Sprite sp)
        {
            // A missing sprite prints as "".
            if (sp == null) return "";
            if (sp.texture != null && !string.IsNullOrEmpty(sp.texture.name)) return sp.texture.name;
            return sp.name.Length > 0 ? sp.name : "picture " + Mathf.RoundToInt(sp.rect.width) + "x" + Mathf.RoundToInt(sp.rect.height);
        }

        /// <summary>
        /// The canvas is centred on the world origin, so adding half of 1242 x 2208 moves the
        /// origin to the bottom-left. World (0,0) becomes (621,1104), and (-621,-1104) becomes
        /// (0,0).
        /// </summary>
        static Vector2 Screen(Vector3 world) { return new Vector2(world.x + 621f, world.y + 1104f); }

        // Screen pixels of the rect's centre (screen (0,0) is the bottom-left corner).
        static Vector2 Pos(Transform t, RectTransform rt)
        {
            // Without a RectTransform the transform's position is used.
            return Screen(rt != null ? t.TransformPoint(new Vector3(rt.rect.x + rt.rect.width / 2f, rt.rect.y + rt.rect.height / 2f, 0f)) : t.position);
        }

        static string Show(Vector2 p) { return "(" + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y) + ")"; }

        // The shortest tail of the object's path of names (Name[k] among equal siblings) that no other
        // object of the scene shares, so it finds the object and reads well.
        public static string PathOf(GameObject go) { return PathOf(go, Paths()); }

        /// <summary>
        /// Tries tails of length 1, 2, … up to one short of the full path. It counts every path,
        /// go's own included, that ends with the tail. The first tail shared by exactly one path
        /// wins, so two "Label" objects make it try ".../Label" as "FacebookLoginButton/Label". If
        /// no shorter tail is unique, the full path is returned.
        /// </summary>
        static string PathOf(GameObject go, List<string[]> all)
        {
            string[] segs = Segments(go);
            for (int len = 1; len < segs.Length; len++)
            {
                int hits = 0;
                foreach (string[] o in all)
                    if (o.Length >= len && EndsWith(o, segs, len) && ++hits > 1) break;
                if (hits == 1) return string.Join("/", segs, segs.Length - len, len);
            }
            return string.Join("/", segs);
        }

        static bool EndsWith(string[] o, string[] segs, int len)
        {
            for (int i = 1; i <= len; i++) if (o[o.Length - i] != segs[segs.Length - i]) return false;
            return true;
        }

        /// <summary>
        /// Built once per Screen call and shared by every PathOf inside it.
        /// </summary>
        static List<string[]> Paths()
        {
            List<string[]> r = new List<string[]>();
            foreach (GameObject g in EngineLoop.AllObjects()) r.Add(Segments(g));
            return r;
        }

        static string[] Segments(GameObject go)
        {
            List<string> segs = new List<string>();
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                // n counts siblings with this name and k is this one's position among them. Two
                // siblings named "Reward" become "Reward[0]" and "Reward[1]", while root objects
                // never get an index.
                int n = 0, k = 0;
                if (t.parent != null)
                    foreach (Transform s in t.parent)
                    {
                        if (s.name != t.name) continue;
                        if (s == t) k = n;
                        n++;
                    }
                // Inserting at the front builds the path root first.
                segs.Insert(0, n > 1 ? t.name + "[" + k + "]" : t.name);
            }
            return segs.ToArray();
        }
    }
}
