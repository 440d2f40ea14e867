/*
 * Runs one typed command against the live scenes and reports what happened. Run splits off the
 * command word and sends the rest to a handler, which either changes scene objects directly or
 * calls Engine; after that it runs a single frame unless the handler returned false. Tap and Type
 * both resolve their target among objects that are active and on screen. The focused field carries
 * the last tapped input field from one Run call to the next, so a `tap` on a field followed by a
 * `type` fills that field. Find checks matches against the Scenes.Covering panels, so a tap
 * reaches only objects inside the last covering panel shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The typed commands: each one acts on the running scenes like a player's finger would, then
/// one frame runs (`wait` runs as many as its seconds need).
/// </summary>
public class Commands
{
    /// <summary>
    /// Program prints this at startup, and Run appends it to the message for an unknown command.
    /// </summary>
    public const string Help = "commands: screen, tap NAME_OR_PATH[#N], type TEXT, wait SECONDS, open SCENE, level N, pause, resume, back, offline, online, quit";

    /// <summary>
    /// Run replaces this at the start of every call, so Print's copy holds only the current
    /// command's output.
    /// </summary>
    StringBuilder printed;
    /// <summary>
    /// Persists across Run calls; Type uses it only while it is still among the on-screen input
    /// fields.
    /// </summary>
    InputField focused;

    /// <summary>Runs one command line (not `quit`, which the caller handles) and returns what it printed.</summary>
    public string Run(string line)
    {
        printed = new StringBuilder();
        // Splits at the first space only: "type hello world" gives "type" and "hello world". Extra
        // spaces before the argument are removed by the Trim on the next line.
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        // Handlers return false when they fail, so a failed command leaves time where it was;
        // `wait` also returns false because it has already run its own frames.
        bool frame = true;
        switch (parts[0]) {
            case "screen": Screen(); break;
            case "tap": frame = Tap(arg); break;
            case "type": frame = Type(arg); break;
            case "wait": frame = Wait(arg); break;
            case "open": frame = Open(arg); break;
            case "level": frame = Level(arg); break;
            case "pause": Engine.Pause(); break;
            case "resume": Engine.Resume(); break;
            case "back": Engine.PressKey(KeyCode.Escape); break;
            case "offline": Engine.SetReachability(NetworkReachability.NotReachable); break;
            case "online": Engine.SetReachability(NetworkReachability.ReachableViaLocalAreaNetwork); break;
            default: Print("unknown command: " + parts[0] + "\n" + Help); frame = false; break;
        }
        // One frame after each successful action lets listeners and animations it started take
        // effect before the next command runs.
        if (frame) {
            Engine.RunFrame();
        }
        return printed.ToString();
    }

    void Print(string text)
    {
        // Each printed line goes to the shared output and also to the text that Run returns.
        Engine.Out.WriteLine(text);
        printed.AppendLine(text);
    }

    // ---------------------------------------------------------------- screen

    void Screen()
    {
        var sb = new StringBuilder();
        // The clock is formatted with the invariant culture to two decimals, so 1.5 seconds prints
        // as "1.50 s".
        sb.Append("scene ").Append(SceneManager.GetActiveScene().name).Append(" at ")
          .Append(Engine.Now.ToString("0.00", CultureInfo.InvariantCulture)).Append(" s");
        // Inactive root objects are skipped along with their whole subtrees.
        foreach (GameObject root in Engine.RootObjects()) {
            if (root.activeInHierarchy) {
                Tree(root.transform, 1, sb);
            }
        }
        Print(sb.ToString());
    }

    // One line an object; an element moved out (off screen) is shown without its children.
    static void Tree(Transform t, int depth, StringBuilder sb)
    {
        GameObject go = t.gameObject;
        // Each level indents by two spaces, and roots start at depth 1.
        sb.Append('\n').Append(' ', depth * 2).Append(go.name);
        Graphic graphic = go.GetComponent<Graphic>();
        if (graphic != null && !graphic.enabled) {
            sb.Append(" (not drawn)");
        }
        Text text = go.GetComponent<Text>();
        // Newlines are escaped so that every object stays on one line: a label "a\nb" prints as
        // "a\\nb".
        if (text != null && text.enabled && text.text != string.Empty) {
            sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
        }
        InputField input = go.GetComponent<InputField>();
        if (input != null) {
            sb.Append(" input=\"").Append(input.text).Append('"');
        }
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null) {
            sb.Append(toggle.isOn ? " [on]" : " [off]");
        }
        Selectable selectable = go.GetComponent<Selectable>();
        if (selectable != null && !selectable.interactable) {
            sb.Append(" interactable=false");
        }
        RawImage raw = go.GetComponent<RawImage>();
        if (raw != null && raw.enabled && raw.texture != null) {
            sb.Append(" texture=").Append(TextureName(raw.texture));
        }
        // Unlike the texture check, this check does not depend on whether the RawImage is enabled.
        if (raw != null && raw.material.name != "UI/Default") {
            sb.Append(" material=").Append(raw.material.name);
        }
        Image image = go.GetComponent<Image>();
        if (image != null && image.enabled && image.sprite != null) {
            sb.Append(" sprite=").Append(image.sprite.name);
        }
        ZucksBanner banner = go.GetComponent<ZucksBanner>();
        if (banner != null) {
            sb.Append(banner.isShown ? " ad shown" : " ad hidden");
        }
        ZucksRectangle rectangle = go.GetComponent<ZucksRectangle>();
        if (rectangle != null) {
            sb.Append(rectangle.isShown ? " ad shown" : " ad hidden");
        }
        ZucksInterstitial interstitial = go.GetComponent<ZucksInterstitial>();
        if (interstitial != null && interstitial.isLoadRequested) {
            sb.Append(" ad load requested");
        }
        AudioSource audio = go.GetComponent<AudioSource>();
        if (audio != null && audio.isPlaying) {
            sb.Append(" playing ").Append(audio.clip.name);
        }
        // Shows the last entry of the played list, even when nothing is playing now.
        if (audio != null && audio.played.Count > 0) {
            sb.Append(" last played ").Append(audio.played[audio.played.Count - 1].name);
        }
        GAui anim = go.GetComponent<GAui>();
        if (anim != null) {
            sb.Append(anim.isIn ? " in" : " out");
            // The " out" marker is still printed; only the children are left out.
            if (!anim.isIn && t.childCount > 0) {
                return;
            }
        }
        for (int i = 0; i < t.childCount; i++) {
            Transform child = t.GetChild(i);
            // An inactive child is left out together with everything below it.
            if (child.gameObject.activeInHierarchy) {
                Tree(child, depth + 1, sb);
            }
        }
    }

    static string TextureName(Texture texture)
    {
        // A texture with no name is shown by its size, for example "256x128".
        return texture.name != string.Empty ? texture.name : texture.width + "x" + texture.height;
    }

    // ---------------------------------------------------------------- tap, type

    bool Tap(string target)
    {
        // Find has already printed the reason when it returns null.
        GameObject go = Find(target);
        if (go == null) {
            return false;
        }
        Button button = go.GetComponent<Button>();
        Toggle toggle = go.GetComponent<Toggle>();
        InputField input = go.GetComponent<InputField>();
        Selectable selectable = go.GetComponent<Selectable>();
        // Button, Toggle and InputField all derive from Selectable, so this check covers all
        // three.
        if (selectable == null) {
            Print(target + " has no button, toggle or input field");
            return false;
        }
        // The target must be both interactable and enabled.
        if (!selectable.interactable || !selectable.enabled) {
            Print(target + " is not interactable");
            return false;
        }
        // A Button takes precedence over a Toggle, and a Toggle over an InputField. An exception
        // thrown by a listener is printed, and the method still returns true, so the frame still
        // runs.
        try {
            if (button != null) {
                button.onClick.Invoke();
            } else if (toggle != null) {
                toggle.isOn = !toggle.isOn;
            } else if (input != null) {
                // Tapping an input field only selects it as the target for a later `type`; its
                // text is unchanged.
                focused = input;
            }
        } catch (Exception e) {
            Print("tap " + target + " threw " + e);
        }
        return true;
    }

    // Into the shown input field (the one tapped last, or the only one), else into the open
    // keyboard: a keyboard a quiz left open must not take a popup's text.
    bool Type(string text)
    {
        // Collects input fields that are active and not under a moved-out GAui, in tree order.
        List<InputField> inputs = Engine.TreeOrder().Where(go => go.activeInHierarchy && OnScreen(go))
            .Select(go => go.GetComponent<InputField>()).Where(i => i != null).ToList();
        // For example, with two fields shown and none tapped, the result is null.
        InputField input = inputs.Contains(focused) ? focused : inputs.Count == 1 ? inputs[0] : null;
        // When no field is chosen, the open keyboard gets the text first; the "several input
        // fields" message appears only if that also fails.
        if (input == null && Engine.Type(text)) {
            return true;
        }
        if (input == null) {
            Print(inputs.Count == 0 ? "no keyboard or input field is open" : "several input fields: tap one first");
            return false;
        }
        if (!input.interactable) {
            Print(input.name + " is not interactable");
            return false;
        }
        // Assigns the text directly, replacing whatever the field held.
        input.text = text;
        return true;
    }

    // The shown object named so (or whose path ends so); one on screen is preferred to one
    // moved out. "NAME#N" picks the N-th of several on screen, in tree order.
    GameObject Find(string target)
    {
        int index = 0;
        // The check hash > 0 stops a target that starts with '#' from being split. "Button#2"
        // becomes target "Button" with index 2. "A#b" stays whole because "b" does not parse.
        int hash = target.LastIndexOf('#');
        if (hash > 0 && int.TryParse(target.Substring(hash + 1), out index)) {
            target = target.Substring(0, hash);
        }
        if (target == string.Empty) {
            Print("tap needs a name or path");
            return null;
        }
        List<GameObject> all = Engine.TreeOrder();
        // Matches a full path or a path ending in "/" + target: "OkButton" matches
        // "Canvas/Root/OkButton" but not "Canvas/MyOkButton".
        List<GameObject> named = all.Where(go => Path(go) == target || Path(go).EndsWith("/" + target)).ToList();
        List<GameObject> onScreen = named.Where(go => go.activeInHierarchy && OnScreen(go)).ToList();
        GameObject found = null;
        // The checks run from broadest to narrowest: not found, all inactive, all moved out,
        // ambiguous without an index, and index out of range.
        if (named.Count == 0) {
            Print("no object " + target);
        } else if (!named.Any(go => go.activeInHierarchy)) {
            Print(target + " is hidden");
        } else if (onScreen.Count == 0) {
            Print(target + " is moved out (off screen)");
        } else if (index == 0 && onScreen.Count > 1) {
            Print(target + " is ambiguous, " + onScreen.Count + " shown: tap " + target + "#1 .. #" + onScreen.Count);
        } else if (index > onScreen.Count || index < 0) {
            Print("only " + onScreen.Count + " " + target + " shown");
        } else {
            // Index 0 (no '#') with a single match picks it through Math.Max: max(0,1)-1 = 0. "#2"
            // picks onScreen[1].
            found = onScreen[Math.Max(index, 1) - 1];
        }
        // Instantiated prefabs carry "(Clone)", so "YesPopup(Clone)" still counts as the YesPopup
        // cover. Because tree order is used, the last covering panel found wins.
        GameObject cover = all.LastOrDefault(go => go.activeInHierarchy && OnScreen(go)
            && Scenes.Covering.Contains(go.name.Replace("(Clone)", string.Empty)));
        if (found != null && cover != null && !Under(found.transform, cover.transform)) {
            Print(target + " is covered by " + cover.name);
            return null;
        }
        return found;
    }

    /// <summary>
    /// Builds a path from the root down, for example "Canvas/Root/LevelButton".
    /// </summary>
    static string Path(GameObject go)
    {
        Transform t = go.transform;
        string path = go.name;
        while (t.parent != null) {
            t = t.parent;
            path = t.gameObject.name + "/" + path;
        }
        return path;
    }

    /// <summary>
    /// Returns true when t is top itself or lies anywhere below it.
    /// </summary>
    static bool Under(Transform t, Transform top)
    {
        for (; t != null; t = t.parent) {
            if (t == top) {
                return true;
            }
        }
        return false;
    }

    // False when the object or a parent has a GAui that is moved out.
    static bool OnScreen(GameObject go)
    {
        // Walks up to the root, so a single moved-out ancestor hides the whole subtree.
        for (Transform t = go.transform; t != null; t = t.parent) {
            GAui anim = t.GetComponent<GAui>();
            if (anim != null && !anim.isIn) {
                return false;
            }
        }
        return true;
    }

    // ---------------------------------------------------------------- time, scenes

    bool Wait(string arg)
    {
        float seconds;
        // The invariant culture means "1.5" is read the same way under any locale. Zero is
        // accepted; negative values are rejected.
        if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0) {
            Print("wait needs seconds, e.g. wait 1.5");
            return false;
        }
        Engine.RunSeconds(seconds);
        // Returns false because RunSeconds has already advanced the frames, so Run adds none.
        return false;
    }

    bool Open(string scene)
    {
        // Any name outside both lists is refused before LoadScene is called.
        if (!Scenes.Held.Contains(scene) && !Scenes.NotHeld.Contains(scene)) {
            Print("unknown scene " + scene + "; scenes: " + string.Join(", ", Scenes.Held.Concat(Scenes.NotHeld)));
            return false;
        }
        SceneManager.LoadScene(scene);
        return true;
    }

    // Stands in for the Level screen: sets the level, loads the loaded quizzes' photos and
    // opens the quiz once they are in.
    bool Level(string arg)
    {
        int level;
        // Valid levels run from 0 to 5 inclusive.
        if (!int.TryParse(arg, out level) || level < 0 || level > 5) {
            Print("level needs a number 0 to 5");
            return false;
        }
        // The level list comes from the loaded quizzes, so this command needs them loaded first.
        if (!AppManager.IsQuizLoaded()) {
            Print("no quizzes are loaded: tap LevelButton on Top first");
            return false;
        }
        AppManager.SetQuizLevel(level);
        // Collects both question and answer photos, skips empty keys and removes duplicates: two
        // quizzes sharing one photo count it once.
        List<string> keys = AppManager.quizList
            .SelectMany(q => new[] { q.questionImage, q.answerImage })
            .Where(k => !string.IsNullOrEmpty(k)).Distinct().ToList();
        Print("level " + level + ": loading " + keys.Count + " photos");
        var images = new QuizImages();
        // The Quiz scene loads only from this callback, so it appears after further frames, for
        // example after a `wait`.
        images.onLoaded = () => SceneManager.LoadScene("Quiz");
        // Writes only to the shared output, not to the printed buffer, because it may run during a
        // later command.
        images.onFailed = () => Engine.Out.WriteLine("level " + level + ": the photos failed to load");
        images.Load(keys);
        // Returns true so one frame runs right after the load has started.
        return true;
    }
}
