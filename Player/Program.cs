// The start: plays the engine player's part. It registers the placeholder scenes and prefabs, loads
// the first scene, runs frames of 1/60 s and reads one typed command a line from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the game from the console. After Boot, each input line goes to Execute, and Main prints
/// any screen text that was not there before it. Commands become Input calls such as Hold, SetAxis
/// and Type, followed by EngineLoop running simulated time in Frame steps, so their effects show
/// only once frames have run. ScreenTexts and Visible read the screen for Main and the commands
/// alike; Named, AnyNamed and Parts find objects by name. The loop ends at end of input or once
/// EngineLoop reports a quit request.
/// </summary>
static class Program
{
    /// <summary>
    /// Every command runs whole frames of this length; press holds for exactly one.
    /// </summary>
    const float Frame = 1f / 60f;

    static readonly string[] Help =
    {
        "wait SECONDS            let time pass",
        "press KEY|BUTTON        press and release (KeyCode names, Interact, ShakeFlashlight; join with + to press together)",
        "hold KEY|BUTTON SECONDS hold down for a while",
        "axis NAME VALUE SECONDS move an axis (Horizontal, Vertical, Mouse X, Mouse Y) for a while",
        "type TEXT               type into the console and press Enter",
        "click LABEL             click the button with that label (or the start of it)",
        "slider VALUE            set the slider on screen (0 to 1)",
        "face NAME               turn to look at a named object",
        "walkto NAME             walk up to a named object",
        "screen                  print the texts on screen",
        "look [NAME]             what the screen and speakers show of a named object; alone, every sound playing",
        "quit                    quit the game",
    };

    /// <summary>Registers the scenes and prefabs and loads the first scene.</summary>
    public static void Boot()
    {
        Scenes.RegisterAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene("brightnessAdjust");
        // One second of frames lets the loaded scene start before the first command is read.
        Run(1f);
    }

    static void Main()
    {
        Console.WriteLine("Type 'help' for the commands.");
        Boot();
        string line;
        // ReadLine gives null at end of input, which ends the loop.
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            // Texts are compared as whole strings: a text already on screen before the command is
            // not printed again, while one whose wording changed counts as new.
            List<string> before = ScreenTexts();
            // Only a bad number or a missing argument is caught and reported, and the loop goes
            // on; other exceptions leave Main.
            try { Execute(line); }
            catch (FormatException) { Console.WriteLine("Bad number in: " + line); }
            catch (IndexOutOfRangeException) { Console.WriteLine("Missing argument in: " + line); }
            List<string> after = ScreenTexts();
            foreach (string text in after.Where(t => !before.Contains(t))) Console.WriteLine("[screen] " + text);
        }
        // End of input also quits, unless the game already asked to.
        if (!EngineLoop.QuitRequested) Application.Quit();
    }

    static void Run(float seconds) { EngineLoop.Run(seconds, Frame); }

    /// <summary>
    /// Invariant culture, so 0.5 parses the same in every locale; bad text throws FormatException,
    /// caught in Main.
    /// </summary>
    static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

    public static void Execute(string line)
    {
        // Splitting at the first space keeps the rest whole for commands that take a name or text
        // with spaces; args splits it again for the numeric commands.
        string[] parts = line.Split(' ', 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        string[] args = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (parts[0].ToLowerInvariant())
        {
            case "help": foreach (string h in Help) Console.WriteLine(h); break;
            case "wait": Run(Number(args[0])); break;
            case "press": Hold(args[0], Frame); break;
            case "hold": Hold(args[0], Number(args[1])); break;
            // The mouse axes have a space in their names: 'axis Mouse X 0.5 1' gives args Mouse,
            // X, 0.5, 1, so the name is Mouse X and the values 0.5 and 1.
            case "axis": Axis(args[0] == "Mouse" ? args[0] + " " + args[1] : args[0], args.Skip(args[0] == "Mouse" ? 2 : 1).Select(Number).ToArray()); break;
            case "type":
                // The newline stands for Enter; two frames then run.
                Input.Type(arg + "\n");
                Run(Frame * 2);
                break;
            case "click": Click(arg); break;
            case "slider": SetSlider(Number(args[0])); break;
            case "face":
                if (Face(arg)) Run(Frame);
                break;
            case "walkto": WalkTo(arg); break;
            case "screen": foreach (string text in ScreenTexts()) Console.WriteLine("[screen] " + text); break;
            case "look":
                // With no name, look lists every playing source and where it plays from.
                if (arg.Length > 0) Look(arg);
                else foreach (AudioSource s in Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying)) Console.WriteLine(Sound(s) + " at " + Speaker(s).name);
                break;
            case "quit": Application.Quit(); break;
            default: Console.WriteLine("Unknown command: " + parts[0] + " (type 'help')"); break;
        }
    }

    static readonly string[] KeyNames = Enum.GetNames(typeof(KeyCode));
    static readonly string[] Buttons = { "Interact", "ShakeFlashlight" };

    static void Hold(string keys, float seconds)
    {
        var names = new List<string>();
        foreach (string k in keys.Split('+'))
        {
            // Names match case-insensitively and are kept in their canonical spelling, so
            // 'leftshift+w' presses LeftShift and W together; one unknown name stops the command
            // before anything is pressed.
            string name = KeyNames.Concat(Buttons).FirstOrDefault(n => string.Equals(n, k, StringComparison.OrdinalIgnoreCase));
            if (name == null)
            {
                Console.WriteLine("Unknown key or button: " + k);
                return;
            }
            names.Add(name);
        }
        foreach (string n in names) Input.Hold(n, true);
        Run(seconds);
        // The hold bar shows only while held, so it is printed before letting go.
        foreach (string text in ScreenTexts())
            if (text.StartsWith("HoldBar ")) Console.WriteLine("[screen] " + text);
        foreach (string n in names) Input.Hold(n, false);
        // One frame after release, so the release is seen before the next command.
        Run(Frame);
    }

    static void Axis(string name, float[] valueAndSeconds)
    {
        // Only the first two values are read, value then seconds; with fewer, the
        // IndexOutOfRangeException is caught in Main. The axis goes back to 0 afterwards.
        Input.SetAxis(name, valueAndSeconds[0]);
        Run(valueAndSeconds[1]);
        Input.SetAxis(name, 0f);
    }

    static bool Visible(Component c)
    {
        if (!c.gameObject.activeInHierarchy) return false;
        // Any enabled CanvasGroup on the object or an ancestor with alpha at most 0.01 hides it;
        // disabled groups are skipped by GetComponentsInParents.
        foreach (CanvasGroup g in c.GetComponentsInParents())
            if (g.alpha <= 0.01f) return false;
        return true;
    }

    static IEnumerable<CanvasGroup> GetComponentsInParents(this Component c)
    {
        for (Transform t = c.transform; t != null; t = t.parent)
            if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g.enabled) yield return g;
    }

    /// <summary>The texts now visible, with the hold bar's fill.</summary>
    public static List<string> ScreenTexts()
    {
        var texts = new List<string>();
        foreach (Text t in Object.FindObjectsOfType<Text>())
            if (t.enabled && Visible(t) && t.text.Trim().Length > 0) texts.Add(t.text.Trim());
        foreach (SuperTextMesh t in Object.FindObjectsOfType<SuperTextMesh>())
            if (t.enabled && Visible(t) && t.shownText.Trim().Length > 0) texts.Add(t.shownText.Trim());
        // A partly filled image counts as a text of its name and percentage: a fill of 0.456 gives
        // HoldBar 46%; empty and full fills are left out.
        foreach (Image i in Object.FindObjectsOfType<Image>())
            if (i.enabled && Visible(i) && i.fillAmount > 0f && i.fillAmount < 1f) texts.Add(i.name + " " + Mathf.RoundToInt(i.fillAmount * 100f) + "%");
        return texts;
    }

    static string LabelOf(Button b)
    {
        // Inactive children count too; a Text label wins over a SuperTextMesh, and with neither
        // the object's name is used.
        Text text = b.GetComponentInChildren<Text>(true);
        if (text != null) return text.text;
        SuperTextMesh stm = b.GetComponentInChildren<SuperTextMesh>(true);
        return stm != null ? stm.text : b.name;
    }

    static void Click(string label)
    {
        Button[] buttons = Object.FindObjectsOfType<Button>().Where(b => b.interactable && Visible(b)).ToArray();
        // An exact match comes first, then a prefix: 'click St' picks a button labelled Start
        // unless one is labelled St.
        Button button = buttons.FirstOrDefault(b => string.Equals(LabelOf(b).Trim(), label, StringComparison.OrdinalIgnoreCase))
            ?? buttons.FirstOrDefault(b => LabelOf(b).Trim().StartsWith(label, StringComparison.OrdinalIgnoreCase));
        if (button == null)
        {
            Console.WriteLine("No button on screen labelled: " + label);
            return;
        }
        // The engine's event system logs a handler's exception and goes on.
        try { button.onClick.Invoke(); }
        catch (Exception e) { Debug.LogException(e); }
        Run(Frame);
    }

    static void SetSlider(float value)
    {
        // Only the first visible slider is set, in the order FindObjectsOfType returns them.
        Slider slider = Object.FindObjectsOfType<Slider>().FirstOrDefault(Visible);
        if (slider == null)
        {
            Console.WriteLine("No slider on screen.");
            return;
        }
        slider.value = value;
        Run(Frame);
    }

    static GameObject Named(string name)
    {
        // GameObject.Find sees only active objects; a name also fails when the scene has no
        // player.
        GameObject target = GameObject.Find(name);
        if (target == null) Console.WriteLine("No object named: " + name);
        else if (RM.fpsController == null) Console.WriteLine("There is no player in this scene.");
        else return target;
        return null;
    }

    /// <summary>Turns the player and the camera towards the object.</summary>
    static bool Face(string name)
    {
        GameObject target = Named(name);
        if (target == null) return false;
        Transform player = RM.fpsController.transform;
        Vector3 eye = RM.fpsController.cameraTransform.position;
        Vector3 d = target.transform.position - eye;
        // Yaw comes from the flat direction and pitch from the height over the flat distance: a
        // target 1 m right and 1 m ahead at eye height gives yaw 45 and pitch 0; one above the eye
        // gives a negative pitch, which looks up.
        float yaw = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
        float pitch = -Mathf.Atan2(d.y, Mathf.Sqrt(d.x * d.x + d.z * d.z)) * Mathf.Rad2Deg;
        // The player keeps its position; only the facing changes.
        RM.fpsController.TeleportPlayer(player.position, new Vector3(pitch, yaw, 0f));
        return true;
    }

    /// <summary>
    /// Walks with the Vertical axis until about a metre from the object; between the floors the
    /// player goes down or up the stairs as it walks, and stands on the object's floor when it stops.
    /// </summary>
    static void WalkTo(string name)
    {
        const float near = 1.2f;
        GameObject target = Named(name);
        if (target == null) return;
        Transform player = RM.fpsController.transform;
        // The floor is picked by the target's world height against zero, the split the house
        // keeps.
        float floor = target.transform.position.y > 0f ? House.GroundFloorHeight : House.BasementHeight;
        float startY = player.position.y;
        Vector3 start = player.position;
        // The flat distance still to cover when the walk starts; zero or less means the target is
        // already within reach.
        float total = Flat(target.transform.position - start).magnitude - near;
        // At most 30 s of simulated time, 1800 frames, and the walk also stops if the target or
        // the player goes.
        for (float t = 0f; t < 30f && !EngineLoop.QuitRequested; t += Frame)
        {
            if (RM.fpsController == null || target == null || !target.activeInHierarchy) break;
            Vector3 gap = Flat(target.transform.position - player.position);
            if (gap.magnitude < near) break;
            Face(name);
            Input.SetAxis("Vertical", 1f);
            EngineLoop.Step(Frame);
            if (RM.fpsController == null) break;
            // Height follows progress: with total 10 m and 4 m left, done is 0.6, and going from
            // 1.5 to the basement at -1.5 the player stands at 1.5 + 0.6 × -3 = -0.3.
            float done = total > 0f ? Mathf.Clamp01(1f - (Flat(target.transform.position - player.position).magnitude - near) / total) : 1f;
            // Only the height is overwritten each frame; the controller moves x and z.
            player.position = new Vector3(player.position.x, Mathf.Lerp(startY, floor, done), player.position.z);
        }
        Input.SetAxis("Vertical", 0f);
        if (RM.fpsController != null && target != null && target.activeInHierarchy) Face(name);
        Run(Frame);
    }

    static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0f, v.z); }

    /// <summary>A named object, shown or hidden.</summary>
    static GameObject AnyNamed(string name)
    {
        // The fallback walks every root object's children, inactive ones included, and takes the
        // first with that exact name.
        return GameObject.Find(name) ?? Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
            .SelectMany(t => t.GetComponentsInChildren<Transform>(true)).FirstOrDefault(t => t.name == name)?.gameObject;
    }

    /// <summary>The object and its active children.</summary>
    static IEnumerable<Transform> Parts(Transform t)
    {
        yield return t;
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) foreach (Transform part in Parts(child)) yield return part;
    }

    /// <summary>Where a sound plays from: a sound item plays at the object that it follows.</summary>
    static Transform Speaker(AudioSource s)
    {
        // An AudioObject's source is reported at its parent when it has one.
        return s.GetComponent<AudioObject>() != null && s.transform.parent != null ? s.transform.parent : s.transform;
    }

    static string Sound(AudioSource s)
    {
        AudioObject item = s.GetComponent<AudioObject>();
        // Sound items are named by their audio item, other sources by their clip; volume to two
        // decimals.
        return "sound " + (item != null ? item.audioItem.Name : s.clip.name) + ", volume " + s.volume.ToString("F2");
    }

    /// <summary>What a renderer and speakers would show of the object and its active children.</summary>
    static void Look(string name)
    {
        GameObject target = AnyNamed(name);
        if (target == null)
        {
            Console.WriteLine("No object named: " + name);
            return;
        }
        Console.WriteLine(target.name + ": " + (target.activeInHierarchy ? "active" : "hidden") + ", rotation " + target.transform.eulerAngles);
        List<Transform> parts = Parts(target.transform).ToList();
        foreach (Transform part in parts)
        {
            var lines = new List<string>();
            // A light counts as on only if it is enabled and its object is active in the
            // hierarchy.
            if (part.GetComponent<Light>() is Light l) lines.Add("light " + (l.enabled && part.gameObject.activeInHierarchy ? "on" : "off") + ", intensity " + l.intensity.ToString("F2") + ", range " + l.range.ToString("F2"));
            if (part.GetComponent<Renderer>() is Renderer r)
                lines.Add((r.enabled ? "materials " : "hidden materials ") + string.Join("; ", r.sharedMaterials.Where(m => m != null)
                    .Select(m => string.Join(" ", new[] { m.name }.Concat(m.properties.Select(p => p.Key + " " + p.Value))))));
            if (part.GetComponent<ParticleSystem>() is ParticleSystem ps) lines.Add("particles " + (ps.isPlaying ? "playing" : "stopped"));
            if (part.GetComponent<AudioSource>() is AudioSource s && s.isPlaying) lines.Add(Sound(s));
            if (part.GetComponent<AudioLowPassFilter>() is AudioLowPassFilter f && f.enabled) lines.Add("low-pass " + Mathf.RoundToInt(f.cutoffFrequency) + " Hz");
            foreach (string line in lines) Console.WriteLine("  " + (part == target.transform ? "" : part.name + ": ") + line);
        }
        // Draw calls whose position lies within 1 mm of any listed part, counted per material
        // name.
        foreach (var drawn in Graphics.calls.Where(c => parts.Any(p => (c.position - p.position).magnitude < 0.001f)).GroupBy(c => c.material.name))
            Console.WriteLine("  drawn: " + drawn.Count() + " meshes of " + drawn.Key);
    }
}
