/*
 * Checks the three training menus, the tutorial, the custom-game settings and ad printing by
 * typing host commands and reading shown text. CheckMenu is the shared walk for a menu. It reads
 * the bests before and after writing PlayerPrefs keys, then starts the first game and escapes
 * back. Last, it opens each custom mode, starts its game and returns through the settings screen.
 * Every test begins from a fresh boot with its own prefs file, so unsaved defaults hold at the
 * start.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MenuTests : Play {
    /// <summary>
    /// Best-level text objects shared by the ordered and reverse menus, in the same order as the
    /// keys, titles and game scenes passed to CheckMenu alongside them.
    /// </summary>
    static readonly string[] bestTexts = { "positionsV1Text", "positionsV2Text", "numbersText", "colorsText", "emojisText", "mixedText" };
    /// <summary>
    /// Custom buttons in the same mode order, so press i must open title i and game i.
    /// </summary>
    static readonly string[] customPresses = { "CustomGridPositionPress", "CustomOrganicPositionPress", "CustomNumbersPress", "CustomColorsPress", "CustomEmojiPress", "CustomMixedPress" };

    [Theory]
    [InlineData("StartTrainingButtonPress", "training_menu")]
    [InlineData("StartUnorderedTrainingButtonPress", "UnorderedTrainingMenu")]
    [InlineData("StartReverseTrainingButtonPress", "ReverseTrainingMenu")]
    [InlineData("HowToUseButtonPress", "tutorial")]
    public void EachOpeningButtonLoadsItsScene(string button, string scene) {
        Do(button);
        Assert.Equal(scene, Scene);
    }

    /// <summary>
    /// From main_menu: the menu shows each saved best (1 unsaved), starts a game, and each custom
    /// button opens the settings with its mode, whose game goes back to the settings; Escape leaves.
    /// </summary>
    void CheckMenu(string open, string menu, string[] texts, string[] keys, string[] presses, string[] titles, string[] games) {
        Do(open);
        Assert.Equal(menu, Scene);
        Assert.All(texts, text => Assert.Equal("Best: 1", Shows(text)));
        // Menus leave the manager in MAIN_MENU, unlike the IN_GAME state checked once a game
        // starts.
        Assert.Equal(SceneState.MAIN_MENU, Manager.sceneState);
        Do("escape");
        Assert.Equal("main_menu", Scene);

        // Key i gets i + 2, so the first key saves 2 and the sixth 7. The values differ from the
        // unsaved 1 and from one another, so a text wired to the wrong key fails.
        for (int i = 0; i < keys.Length; i++) PlayerPrefs.SetInt(keys[i], i + 2);
        Do(open);
        // Keys and texts are paired by position, so the caller's arrays must line up.
        Assert.Equal(keys.Select((key, i) => $"Best: {i + 2}"), texts.Select(Shows));
        // Escape from a game returns to the menu that opened it, not to the main menu.
        Do($"StartGamePress {games[0]}");
        Assert.Equal(games[0], Scene);
        Assert.Equal(SceneState.IN_GAME, Manager.sceneState);
        Do("escape");
        Assert.Equal(menu, Scene);

        // Back from a custom game reaches custom_game_scene, and back from there reaches the main
        // menu, so the menu is reopened before the next press.
        for (int i = 0; i < presses.Length; i++) {
            Do(presses[i]);
            Assert.Equal(titles[i], Shows("titleText"));
            Do("StartGame");
            Assert.Equal(games[i], Scene);
            Do("BackButtonPress");
            Assert.Equal("custom_game_scene", Scene);
            Do("BackButtonPress", open);
        }
    }

    [Fact]
    public void TrainingMenuShowsLevelsAndStartsNormalAndCustomGames() {
        // Seeds the colours level so its current-level text can be told apart from the default 1
        // shown for numbers.
        PlayerPrefs.SetInt("currentColors", 3);
        CheckMenu("StartTrainingButtonPress", "training_menu", bestTexts,
            new[] { "positiongrid", "organicposition", "numbers", "colors", "emojis", "mixed" }, customPresses,
            new[] { "Mode: Ordered Grid Positions", "Mode: Ordered Random Positions", "Mode: Ordered Numbers", "Mode: Ordered Colors", "Mode: Ordered Emojis", "Mode: Ordered Mixed" },
            new[] { "position_grid_scene", "remember_pattern_scene", "numbers_scene", "colors_scene", "images_scene", "mixed_scene" });
        Assert.Equal(new[] { "Current level: 1", "Current level: 3" }, new[] { "currentNumbersText", "currentColorsText" }.Select(Shows));

        Do("StatsButtonPress");
        Assert.Equal("stats_scene", Scene);
        // Stats is left by loading the menu by name, and escape from the menu then reaches the
        // main menu.
        Do("LoadScene training_menu", "escape");
        Assert.Equal("main_menu", Scene);
    }

    [Fact]
    public void ReverseMenuShowsBestLevelsAndStartsNormalAndCustomGames() {
        // Same text objects and custom buttons as the ordered menu, but with its own PlayerPrefs
        // keys and reverse scenes.
        CheckMenu("StartReverseTrainingButtonPress", "ReverseTrainingMenu", bestTexts,
            new[] { "ReversePositionGrid", "organicReverseposition", "ReverseNumbers", "Reversecolors", "ReverseEmojis", "ReverseMixed" }, customPresses,
            new[] { "Mode: Reverse Grid Position", "Mode: Reverse Random Positions", "Mode: Reverse Numbers", "Mode: Reverse Colors", "Mode: Reverse Emojis", "Mode: Reverse Mixed" },
            new[] { "ReverseGridScene", "ReverseOrganicPositionScene", "ReverseNumbers_scene", "ReverseColors_scene", "ReverseImages_scene", "ReverseMixed_scene" });

        Do("StatsButtonPress");
        Assert.Equal("stats_scene", Scene);
    }

    [Fact]
    public void UnorderedMenuShowsItsBestLevelAndStartsNormalAndCustomGames() {
        // The unordered menu has a single mode, so every array holds one entry.
        CheckMenu("StartUnorderedTrainingButtonPress", "UnorderedTrainingMenu", new[] { "positionsText" }, new[] { "unorderedPositiongrid" },
            new[] { "CustomGridPositionPress" }, new[] { "Mode: Unordered Grid Position" }, new[] { "UnorderedGridRecall" });
        // CheckMenu ends on the menu it opened, so one escape reaches the main menu.
        Do("escape");
        Assert.Equal("main_menu", Scene);
    }

    [Fact]
    public void TutorialReturnsToTheMainMenuByItsButtonAndByEscape() {
        Do("HowToUseButtonPress", "BackButtonPress");
        Assert.Equal("main_menu", Scene);
        Do("HowToUseButtonPress", "escape");
        Assert.Equal("main_menu", Scene);
    }

    [Fact]
    public void CustomSettingsShowChangeSaveAndStartTheModesGameAsACustomGame() {
        string[] settings = { "titleText", "levelText", "timePerItemText", "autoChangeLevelText" };
        Do("StartTrainingButtonPress", "CustomNumbersPress");
        // Defaults on a fresh prefs file: level 1, 2.0 seconds per item, auto change off.
        Assert.Equal(new[] { "Mode: Ordered Numbers", "1", "2.0", "False" }, settings.Select(Shows));
        // Two raises take the level from 1 to 3, one lower takes 2.0 to 1.9, and
        // SetAutoChangeLevel flips False to True.
        Do("ChangeLevel true", "ChangeLevel true", "ChangeTimePerItem false", "SetAutoChangeLevel");
        Assert.Equal(new[] { "Mode: Ordered Numbers", "3", "1.9", "True" }, settings.Select(Shows));

        Do("StartGame");
        Assert.Equal("numbers_scene", Scene);
        Assert.True(Manager.currentIsCustomGame);
        Assert.Equal("Level 3", Shows("levelText"));
        // Starting the game stores the settings in PlayerPrefs, with the auto-change bool kept as
        // 1.
        Assert.Equal((3, 1.9f, 1), (PlayerPrefs.GetInt("customLevel"), PlayerPrefs.GetFloat("customTimePerItem"), PlayerPrefs.GetInt("customAutoChangeLevel")));

        Do("BackButtonPress");
        Assert.Equal(new[] { "Mode: Ordered Numbers", "3", "1.9", "True" }, settings.Select(Shows));
        // Lowering to 2 and leaving through back also clears the custom-game flag.
        Do("ChangeLevel false", "BackButtonPress");
        Assert.Equal("main_menu", Scene);
        Assert.False(Manager.currentIsCustomGame);

        // Rebooting on the same prefs file shows that level 2, not StartGame's 3, is what was
        // saved, along with the other two settings.
        Program.Boot(prefs);
        Assert.Equal((2, 1.9f, true), (Manager.customLevel, Manager.customTimePerItem, Manager.customAutoChangeLevel));
    }

    [Fact]
    public void TimePerItemStepsByATenthDownToATenthAndTheLevelStopsAtOne() {
        // Lowering from level 1 leaves it at 1.
        Do("StartTrainingButtonPress", "CustomColorsPress", "ChangeLevel false");
        Assert.Equal("1", Shows("levelText"));
        // Twenty-five steps of 0.1 from 2.0 would reach -0.5. The value stops at 0.1 instead, and
        // one raise gives 0.2.
        for (int i = 0; i < 25; i++) Do("ChangeTimePerItem false");
        Assert.Equal("0.1", Shows("timePerItemText"));
        Do("ChangeTimePerItem true");
        Assert.Equal("0.2", Shows("timePerItemText"));
    }

    [Fact]
    public void InterstitialAdsLoadThenShowThenLoadAgain() {
        Do("StartTrainingButtonPress");
        // Select is lazy, so the four start-and-back passes run in order while Assert.Equal
        // enumerates them. Only the second and fourth print a shown ad.
        var shown = Enumerable.Range(0, 4).Select(_ => Printed(() => Do("StartGamePress colors_scene", "BackButtonPress")).Contains("[interstitial ad shown]"));
        Assert.Equal(new[] { false, true, false, true }, shown);
    }

    [Fact]
    public void TheFirstMenuLoadsOneBannerThatTheOtherMenusKeep() {
        // Three menus are opened in a row, yet the banner prints once.
        var printed = Printed(() => Do("StartTrainingButtonPress", "escape", "StartReverseTrainingButtonPress", "escape", "StartUnorderedTrainingButtonPress"));
        Assert.Single(Regex.Matches(printed, Regex.Escape("[banner ad shown]")));
    }
}
