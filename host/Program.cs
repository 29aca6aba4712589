/*
 * The console host: it does Unity's part for the game's scripts. It boots the first scene, builds
 * each scene that the scripts load from the table below (scenes are not part of the project),
 * turns typed lines into taps and key presses, runs frames and prints the screen as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
    const float FrameTime = 1 / 30f;

    /// <summary>
    /// Each scene's script and its stimBreadth; a game scene's arrays get 9 elements and its
    /// serialized currentLevel 1.
    /// </summary>
    static readonly Dictionary<string, (Type script, int stimBreadth)> scenes = new Dictionary<string, (Type, int)> {
        ["main_menu"] = (typeof(InitialScreenScript), 0),
        ["training_menu"] = (typeof(MainMenuScript), 0),
        ["ReverseTrainingMenu"] = (typeof(ReverseMenuScript), 0),
        ["UnorderedTrainingMenu"] = (typeof(UnorderedMenuScript), 0),
        ["tutorial"] = (typeof(TutorialScript), 0),
        ["stats_scene"] = (typeof(SIS.UIButtonScene), 0),
        ["custom_game_scene"] = (typeof(CustomGameScript), 0),
        ["position_grid_scene"] = (typeof(PositionGridScript), 10),
        ["ReverseGridScene"] = (typeof(ReversePositionGridScript), 10),
        ["UnorderedGridRecall"] = (typeof(UnorderedGridRecall), 10),
        ["colors_scene"] = (typeof(ColorsScript), 10),
        ["ReverseColors_scene"] = (typeof(ReverseColorsScript), 10),
        ["numbers_scene"] = (typeof(NumbersScript), 10),
        ["ReverseNumbers_scene"] = (typeof(ReverseNumbersScript), 10),
        ["images_scene"] = (typeof(ImagesScript), 10),
        ["ReverseImages_scene"] = (typeof(ReverseImagesScript), 10),
        ["mixed_scene"] = (typeof(MixedScript), 10),
        ["ReverseMixed_scene"] = (typeof(ReverseMixedScript), 10),
        ["remember_pattern_scene"] = (typeof(RememberPatternScript), 9),
        ["ReverseOrganicPositionScene"] = (typeof(ReverseOrganicPositionScript), 9),
    };

    static readonly Type[] wired = { typeof(Text), typeof(Image), typeof(AudioSource), typeof(Button), typeof(Transform), typeof(GameObject) };

    static MonoBehaviour script;
    static string screen;

    public static void Main() {
        Boot(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "memory-training", "PlayerPrefs.txt"));
        string line;
        while ((line = Console.ReadLine()) != null && Execute(line)) { }
        PlayerPrefs.Save();
    }

    /// <summary>The first scene holds only the GameManager, whose Start loads main_menu.</summary>
    public static void Boot(string prefsPath) {
        Engine.Reset(prefsPath);
        Engine.SceneLoader = Load;
        script = null;
        screen = null;
        new GameObject("GameManager").AddComponent<GameManager>();
        Frame();
    }

    /// <summary>Runs one command and its frames; false for quit.</summary>
    public static bool Execute(string line) {
        var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        string command = words.FirstOrDefault(), arg = words.Skip(1).FirstOrDefault();
        int frames = 1;
        switch (command) {
            case null:
                return true;
            case "quit":
                return false;
            case "escape":
                Engine.PressKey(KeyCode.Escape);
                break;
            case "wait" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                frames = (int)Math.Round(seconds / FrameTime);
                break;
            case "tap" when GameObject.Find(arg ?? "")?.GetComponent<Button>() is Button button:
                button.onClick.Invoke();
                break;
            default:
                if (!Call(command, arg)) {
                    Console.WriteLine($"unknown command, method or object: {line.Trim()}");
                    return true;
                }
                break;
        }
        for (int i = 0; i < frames; i++) Frame();
        return true;
    }

    /// <summary>
    /// Runs a frame, and the new scene's first frame too when one has loaded, then prints the
    /// screen if it has changed.
    /// </summary>
    public static void Frame() {
        string scene;
        do {
            scene = Engine.SceneName;
            Engine.RunFrame(FrameTime);
        } while (Engine.SceneName != scene);
        var now = new StringBuilder($"== {Engine.SceneName}\n");
        foreach (var o in Engine.Objects) {
            if (!(Describe(o) is string shown)) continue;
            var at = o.GetComponent<StimButtonScript>() != null ? $" at {o.GetComponent<RectTransform>().anchoredPosition}" : "";
            now.Append($"{o.name}: {shown}{at}\n");
        }
        if (now.ToString() != screen) Console.Write(screen = now.ToString());
    }

    /// <summary>What an active object shows: its text, its sprite's name or its colour's name.</summary>
    public static string Describe(GameObject o) {
        if (!o.activeInHierarchy) return null;
        if (o.GetComponent<Text>() is Text text) return text.text;
        if (!(o.GetComponent<Image>() is Image image)) return null;
        if (image.sprite) return image.sprite.name;
        var colour = typeof(Color).GetProperties(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(p => p.GetValue(null).Equals(image.color));
        return colour?.Name ?? FormattableString.Invariant($"rgba({image.color.r}, {image.color.g}, {image.color.b}, {image.color.a})");
    }

    /// <summary>A button whose OnClick calls the scene script's public method with arg.</summary>
    static bool Call(string name, string arg) {
        var method = script?.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        var parameters = method?.GetParameters();
        if (parameters == null || parameters.Length != (arg == null ? 0 : 1)) return false;
        try {
            method.Invoke(script, parameters.Select(p => Convert.ChangeType(arg, p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
            return true;
        } catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) {
            return false;
        }
    }

    /// <summary>
    /// Builds a scene as its file would: an inactive object with the script, its serialized fields
    /// wired, then activated.
    /// </summary>
    static void Load(string name) {
        script = null;
        if (!scenes.TryGetValue(name, out var scene)) {
            Console.WriteLine($"the host has no scene named {name}");
            return;
        }
        var root = new GameObject(scene.script.Name);
        root.SetActive(false);
        script = (MonoBehaviour)root.AddComponent(scene.script);
        foreach (var field in scene.script.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)) {
            if (field.IsPublic ? field.Attributes.HasFlag(FieldAttributes.NotSerialized) : !field.IsDefined(typeof(SerializeField))) continue;
            var type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
            if (field.Name == "stimBreadth") field.SetValue(script, scene.stimBreadth);
            else if (field.Name == "currentLevel") field.SetValue(script, 1);
            else if (field.Name == "stringArray") field.SetValue(script, Enumerable.Range(1, 9).Select(i => i.ToString()).ToArray());
            else if (field.Name == "texture") field.SetValue(script, new Texture2D { name = "emojis" });
            else if (field.GetValue(script) == null && wired.Contains(type)) {
                if (!field.FieldType.IsArray) {
                    field.SetValue(script, Make(field.Name, type));
                    continue;
                }
                var array = Array.CreateInstance(type, 9);
                for (int i = 0; i < array.Length; i++) array.SetValue(Make($"{field.Name}[{i}]", type), i);
                field.SetValue(script, array);
            }
        }
        root.SetActive(true);
    }

    static object Make(string name, Type type) {
        var o = new GameObject(name);
        if (type == typeof(Transform)) return o.transform;
        if (type != typeof(GameObject)) return o.AddComponent(type);
        o.AddComponent<Image>();
        o.AddComponent<Button>();
        o.AddComponent<StimButtonScript>();
        o.GetComponent<RectTransform>().sizeDelta = new Vector2(40, 40);
        return o;
    }
}
