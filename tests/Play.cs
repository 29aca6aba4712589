using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the game through the host with a PlayerPrefs file of its own, then plays it as a player
/// does: commands typed to the host, and what the screen shows.
/// </summary>
public abstract class Play : IDisposable {
    protected readonly string prefs = Path.GetTempFileName();

    protected Play() => Program.Boot(prefs);

    public void Dispose() => File.Delete(prefs);

    protected static string Scene => Engine.SceneName;
    protected static GameManager Manager => GameObject.Find("GameManager").GetComponent<GameManager>();

    protected static void Do(params string[] commands) {
        foreach (var command in commands) Program.Execute(command);
    }

    /// <summary>What the named object shows; null when it is hidden.</summary>
    protected static string Shows(string name) => GameObject.Find(name) is GameObject o ? Program.Describe(o) : null;

    /// <summary>The index of the visible element of array that shows what.</summary>
    protected static int Index(string array, string what) => Enumerable.Range(0, 9).First(i => Shows($"{array}[{i}]") == what);

    /// <summary>What run prints to standard output.</summary>
    protected static string Printed(Action run) {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try {
            run();
        } finally {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    protected static void Until(Func<bool> done) {
        for (int frames = 0; !done(); frames++) {
            Assert.True(frames < 3000, "the game did not get there");
            Program.Frame();
        }
    }

    /// <summary>Runs frames through a round's memorise phase, reading each item as it appears.</summary>
    protected static List<T> Memorise<T>(Func<T> read) {
        Until(() => !Shows("currentStateText").StartsWith("[Recall"));
        var items = new List<T>();
        string last = null;
        Until(() => {
            var state = Shows("currentStateText");
            if (state != last && state.StartsWith("[Memorize ")) items.Add(read());
            last = state;
            return state.StartsWith("[Recall");
        });
        return items;
    }

    static string Press(object answer) => $"StimButtonPress {answer}";

    static Vector2 Position(string name) => GameObject.Find(name).GetComponent<RectTransform>().anchoredPosition;

    /// <summary>Reads the item on screen; the command it returns answers it once recall shows the inputs.</summary>
    protected static Func<string> Read(string kind) {
        switch (kind) {
            case "grid":
                var tile = Index("tileArray", "black");
                return () => Press(tile);
            case "numbers":
                var number = Shows("displayNumber");
                return () => Press(number);
            case "organic":
                var at = Position($"stimButtons[{Index("stimButtons", "black")}]");
                return () => "tap " + Enumerable.Range(0, 9).Select(i => $"stimButtons[{i}]").First(b => Position(b).Equals(at));
            case "mixed":
                return ReadMixed().answer;
            default:
                var shown = Shows("displayImage");
                return () => Press(Index("tileArray", shown));
        }
    }

    /// <summary>A mixed item: the input panel it needs, and its answer.</summary>
    protected static (string panel, Func<string> answer) ReadMixed() {
        if (Shows("colorImage") is string colour) return ("colors", () => Press(Index("posAndColorInputArray", colour)));
        if (Shows("imageImage") is string sprite) return ("images", () => Press(Index("imageInputArray", sprite)));
        if (Shows("displayNumber") is string number) return ("numbers", () => Press(Index("numberTextArray", number)));
        var cell = Index("displayPosGridArray", "black");
        return ("grid", () => Press(cell));
    }

    /// <summary>Plays one round right: memorises it, then answers in order, or last first.</summary>
    protected static void Round(string kind, bool reverse = false) {
        var answers = Memorise(() => Read(kind));
        if (reverse) answers.Reverse();
        foreach (var answer in answers) Do(answer());
    }

    /// <summary>Memorises a round, then taps what matches no item.</summary>
    protected static void Wrong() {
        Memorise(() => 0);
        Do("StimButtonPress -1");
    }
}
