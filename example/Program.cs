// The start: plays the engine's part. Builds a scene, runs frames and turns typed commands
// into input, taps and contacts; see README for the commands.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// Set on the first Load only, so the blank assets are registered and Engine.levelLoader is
    /// hooked up once; later loads, including those the engine asks for at the end of a frame, skip
    /// that step.
    /// </summary>
    static bool ready;

    public static void Main(string[] args)
    {
        if (args.Contains("--android")) Application.platform = RuntimePlatform.Android;
        // The first argument not starting with "--" names the level, and none gives "game"; for
        // example "--android intro" loads intro with Application.platform set to Android.
        Load(args.FirstOrDefault(a => !a.StartsWith("--")) ?? "game");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            Execute(line);
        }
    }

    // Replaces the scene; a level this project lacks is reported and the scene stays.
    public static void Load(string level)
    {
        if (!ready)
        {
            ready = true;
            // Resources.Add takes the prefab objects that Assets creates out of the scene list, so
            // the Engine.Clear below never destroys them.
            Scenes.Assets();
            // A level requested during a frame is loaded through this method once that frame ends.
            Engine.levelLoader = Load;
        }
        // Checked before Engine.Clear, so an unknown name leaves the current scene untouched.
        if (!Scenes.Levels.Contains(level))
        {
            Console.WriteLine("level " + level + ": not in this project");
            return;
        }
        Engine.Clear();
        Scenes.Build(level);
        Console.WriteLine("level loaded: " + level);
        // One frame wakes the new scene, because Engine.Frame runs Awake and Start before anything
        // else.
        Frames(1);
    }

    // The first object of that name, an active one first.
    public static GameObject Named(string name)
    {
        // Sorting on !activeInHierarchy puts active objects (false) first, and OrderBy keeps
        // creation order within each group; the game scene has six objects named "Height", so
        // "show Height" picks an active one if there is one. A missing name throws
        // ArgumentException, which Execute prints.
        return Engine.Objects.OrderBy(o => !o.activeInHierarchy).FirstOrDefault(o => o.name == name) ?? throw new ArgumentException("no object " + name);
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            // Contact runs after Engine.Frame, so it corrects positions that Physics.Step has just
            // moved.
            Engine.Frame();
            // The ground holds what falls on it (the host's only contact of its own).
            var ground = Engine.Objects.FirstOrDefault(o => o.tag == "ground");
            // Scenes with no object tagged "ground", such as intro and selfie, get no contact at
            // all.
            if (ground == null) continue;
            // Only height is compared, so the ground reaches every x, and only 2D bodies are held.
            // A melon that fell to y -3.6 with velocity.y -2 is put back to -3.48 with velocity.y
            // 0, while an upward speed is kept so that a jump can leave.
            foreach (var o in Engine.Objects.Where(o => o.rigidbody2D && o.transform.position.y < ground.transform.position.y))
            {
                var p = o.transform.position;
                o.transform.position = new Vector3(p.x, ground.transform.position.y, p.z);
                if (o.rigidbody2D.velocity.y < 0) o.rigidbody2D.velocity.y = 0;
            }
        }
    }

    public static void Execute(string line)
    {
        // A quoted run becomes one word without its quotes, and any other run of non-spaces
        // becomes a word of its own: show "Main Camera" gives ["show", "Main Camera"].
        var words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
        if (words.Length == 0) return;
        try
        {
            // A missing word throws IndexOutOfRangeException and a bad number throws
            // FormatException; the catch below prints both.
            switch (words[0])
            {
                case "load": Load(words[1]); return;
                case "frames": Frames(int.Parse(words[1])); return;
                case "hold":
                    // Any word but left or right holds Space. "hold left 10" keeps LeftArrow down
                    // for ten frames and releases it before the command's closing frame.
                    var key = words[1] == "left" ? KeyCode.LeftArrow : words[1] == "right" ? KeyCode.RightArrow : KeyCode.Space;
                    Input.SetKey(key, true);
                    Frames(int.Parse(words[2]));
                    Input.SetKey(key, false);
                    break;
                // The optional fourth word goes to the message as a string; without it the
                // argument is null.
                case "send": Named(words[1]).SendMessage(words[2], words.Length > 3 ? words[3] : null); break;
                // Everything after "type " is appended raw, with quotes and spaces included. A
                // bare "type" makes Substring throw ArgumentOutOfRangeException, which is an
                // ArgumentException and so is printed.
                case "type": Input.inputString += line.Substring(line.IndexOf("type") + 5); break;
                case "hit":
                    // Physics.Step detects no contact, so this moves Melon onto the other object,
                    // optionally sets its vertical speed, and sends the collision by hand. The
                    // speed is parsed with the invariant culture, so "-4.5" always takes a dot.
                    var melon = Named("Melon");
                    var other = Named(words[1]);
                    melon.transform.position = other.transform.position;
                    if (words.Length > 2) melon.rigidbody2D.velocity.y = float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture);
                    melon.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = other });
                    break;
                case "enter": Named(words[1]).SendMessage("OnTriggerEnter", Named(words[2]).GetComponent<Collider>()); break;
                // Commands that return run no extra frame; those that break fall through to
                // Frames(1) so their effect is processed at once.
                case "show": Show(Named(words[1]), ""); return;
                default: Console.WriteLine("unknown command: " + words[0]); return;
            }
            Frames(1);
        }
        catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException || e is System.Reflection.TargetInvocationException)
        {
            // TargetInvocationException wraps what a script method invoked by reflection throws,
            // so the inner message is shown; any other exception type ends the program.
            Console.WriteLine((e.InnerException ?? e).Message);
        }
    }

    /// <summary>
    /// Prints one line per object, then recurses into active children two spaces deeper. An
    /// inactive object is printed, marked "(off)", only when it is named directly.
    /// </summary>
    static void Show(GameObject o, string indent)
    {
        var t = o.transform;
        string s = indent + o.name + (o.activeSelf ? "" : " (off)") + " at " + t.position + " rot " + t.rotation.eulerAngles.z.ToString("0.#") + " scale " + t.localScale;
        if (o.GetComponent<TextMesh>() is TextMesh text) s += " text \"" + text.text.Replace("\n", "\\n") + "\"";
        if (o.GetComponent<SpriteRenderer>() is SpriteRenderer sr) s += " sprite " + (sr.sprite ? sr.sprite.name : "none") + (sr.enabled ? "" : " hidden");
        if (o.GetComponent<MelonController2D>() is MelonController2D m) s += " health " + m.health;
        if (o.rigidbody2D) s += " velocity " + o.rigidbody2D.velocity;
        if (o.GetComponent<Renderer>() is Renderer r && r.material.mainTexture is Texture tex) s += " texture " + tex.width + "x" + tex.height;
        Console.WriteLine(s);
        foreach (Transform c in t.Cast<Transform>().Where(c => c.gameObject.activeSelf)) Show(c.gameObject, indent + "  ");
    }
}
