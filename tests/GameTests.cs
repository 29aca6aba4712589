/*
 * Plays the training games end to end through the console host's commands. It opens a menu, starts
 * a game and answers rounds right or wrong, then checks the shown level and state texts and the
 * PlayerPrefs keys the games save under. It covers level changes and their floor of one, bests
 * kept across sessions, custom games, taps outside recall, the moving-button and unordered games
 * and the mixed games' input panels.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : Play {
    [Theory]
    [InlineData("StartTrainingButtonPress", "position_grid_scene", "grid", "positionsV1Text", "currentPositiongrid")]
    [InlineData("StartTrainingButtonPress", "remember_pattern_scene", "organic", "positionsV2Text", "currentOrganicposition")]
    [InlineData("StartTrainingButtonPress", "numbers_scene", "numbers", "numbersText", "currentNumbers")]
    [InlineData("StartTrainingButtonPress", "colors_scene", "colors", "colorsText", "currentColors")]
    [InlineData("StartTrainingButtonPress", "images_scene", "images", "emojisText", "currentEmojis")]
    [InlineData("StartTrainingButtonPress", "mixed_scene", "mixed", "mixedText", "currentMixed")]
    [InlineData("StartReverseTrainingButtonPress", "ReverseGridScene", "grid", "positionsV1Text", "currentReversePositiongrid")]
    [InlineData("StartReverseTrainingButtonPress", "ReverseOrganicPositionScene", "organic", "positionsV2Text", "currentReverseOrganicposition")]
    [InlineData("StartReverseTrainingButtonPress", "ReverseNumbers_scene", "numbers", "numbersText", "currentReverseNumbers")]
    [InlineData("StartReverseTrainingButtonPress", "ReverseColors_scene", "colors", "colorsText", "currentReverseColors")]
    [InlineData("StartReverseTrainingButtonPress", "ReverseImages_scene", "images", "emojisText", "currentReverseEmojis")]
    [InlineData("StartReverseTrainingButtonPress", "ReverseMixed_scene", "mixed", "mixedText", "currentReverseMixed")]
    [InlineData("StartUnorderedTrainingButtonPress", "UnorderedGridRecall", "grid", "positionsText", "currentUnorderedPositiongrid")]
    public void RightRoundsAtLevelsOneAndTwoRaiseTheLevelToThreeWhereTheNextGameResumes(string open, string game, string kind, string bestText, string currentKey) {
        Do(open);
        // The menu scene is kept so the test can check that BackButtonPress returns to it.
        var menu = Scene;
        Do($"StartGamePress {game}");
        Assert.Equal("Level 1", Shows("levelText"));
        // The reverse games are answered last first; the unordered one in that order too.
        Round(kind, menu != "training_menu");
        Round(kind, menu != "training_menu");
        Assert.Equal("Level 3", Shows("levelText"));
        // Two right rounds from level 1 go 1 to 2 to 3, and the level is already saved before the
        // game is left.
        Assert.Equal(3, PlayerPrefs.GetInt(currentKey));

        Do("BackButtonPress");
        Assert.Equal(menu, Scene);
        // The best rose with the level, so the menu shows 3, and the restarted game resumes at the
        // saved level.
        Assert.Equal("Best: 3", Shows(bestText));
        Do($"StartGamePress {game}");
        Assert.Equal("Level 3", Shows("levelText"));
    }

    [Fact]
    public void ThePicturesGameKeepsABestSavedInAnEarlierSession() {
        // A best of 5 from an earlier session outranks the 2 reached here, so the best stays 5
        // while the level goes from 1 to 2.
        PlayerPrefs.SetInt("emojis", 5);
        Do("StartTrainingButtonPress", "StartGamePress images_scene");
        Round("images");
        Assert.Equal("Level 2", Shows("levelText"));
        Assert.Equal(5, PlayerPrefs.GetInt("emojis"));
    }

    [Theory]
    [InlineData("StartTrainingButtonPress", "numbers_scene", "numbers", "currentNumbers", "numbers")]
    [InlineData("StartReverseTrainingButtonPress", "ReverseImages_scene", "images", "currentReverseEmojis", "ReverseEmojis")]
    [InlineData("StartReverseTrainingButtonPress", "ReverseMixed_scene", "mixed", "currentReverseMixed", "ReverseMixed")]
    public void AWrongTapLowersTheLevelByOneNotBelowOneSavesItAndANewRoundFollows(string open, string game, string kind, string currentKey, string bestKey) {
        Do(open, $"StartGamePress {game}");
        Round(kind, open.Contains("Reverse"));
        // After one right round the level and the best are both 2; the wrong tap lowers and saves
        // the level as 1 but leaves the best at 2.
        Wrong();
        Assert.Equal("Level 1", Shows("levelText"));
        Assert.Equal((1, 2), (PlayerPrefs.GetInt(currentKey), PlayerPrefs.GetInt(bestKey)));
        // At 30 frames a second, wait 0.4 runs 12 frames and wait 0.2 six more, so the next round
        // begins between 0.4 and 0.6 seconds after the wrong tap.
        Do("wait 0.4");
        Assert.StartsWith("[Recall", Shows("currentStateText"));
        Do("wait 0.2");
        Assert.StartsWith("[Memorize", Shows("currentStateText"));

        // At level 1 a wrong tap leaves the level at 1.
        Wrong();
        Assert.Equal("Level 1", Shows("levelText"));
        Assert.Equal(1, PlayerPrefs.GetInt(currentKey));
    }

    [Theory]
    [InlineData("CustomEmojiPress", "images", "currentReverseEmojis", "ReverseEmojis")]
    [InlineData("CustomMixedPress", "mixed", "currentReverseMixed", "ReverseMixed")]
    public void ACustomGameTakesItsSettingsSavesNoLevelAndWithoutAutoChangeKeepsItsLevel(string press, string kind, string currentKey, string bestKey) {
        // One raise takes the custom level from 1 to 2, and ten shortenings of the time per item
        // let the second item show within 1.1 seconds.
        Do("StartReverseTrainingButtonPress", press, "ChangeLevel true");
        for (int i = 0; i < 10; i++) Do("ChangeTimePerItem false");
        Do("StartGame");
        Assert.Equal(("Level 2", "[Memorize 1/2]"), (Shows("levelText"), Shows("currentStateText")));
        Do("wait 1.1");
        Assert.Equal("[Memorize 2/2]", Shows("currentStateText"));

        // Without auto change neither a wrong tap nor a right round moves the level, and a custom
        // game writes neither the current nor the best key.
        Wrong();
        Assert.Equal("Level 2", Shows("levelText"));
        Round(kind, true);
        Assert.Equal("Level 2", Shows("levelText"));
        Assert.False(PlayerPrefs.HasKey(currentKey) || PlayerPrefs.HasKey(bestKey));

        Do("BackButtonPress");
        Assert.Equal("custom_game_scene", Scene);
    }

    [Theory]
    [InlineData("StartTrainingButtonPress", "position_grid_scene")]
    [InlineData("StartReverseTrainingButtonPress", "ReverseGridScene")]
    [InlineData("StartUnorderedTrainingButtonPress", "UnorderedGridRecall")]
    public void TapsOutsideRecallAreIgnored(string open, string game) {
        Do(open, $"StartGamePress {game}");
        // The black tile is the one being shown; tapping it while memorising changes neither the
        // level nor the state.
        Do($"StimButtonPress {Index("tileArray", "black")}");
        Assert.Equal(("Level 1", "[Memorize 1/1]"), (Shows("levelText"), Shows("currentStateText")));
        // The grid stays on screen in the pause after a round, and a tap there counts for nothing.
        Round("grid");
        Do("StimButtonPress -1");
        Assert.Equal("Level 2", Shows("levelText"));
    }

    [Theory]
    [InlineData("StartTrainingButtonPress")]
    [InlineData("StartReverseTrainingButtonPress")]
    public void EachOfTheMovingButtonsCanBeTheOneToRemember(string open) {
        Do(open, "CustomOrganicPositionPress");
        // 149 raises take the custom level from 1 to 150 items, and 19 shortenings keep the
        // memorise phase short.
        for (int i = 0; i < 149; i++) Do("ChangeLevel true");
        for (int i = 0; i < 19; i++) Do("ChangeTimePerItem false");
        Do("StartGame");
        // 150 items on nine buttons leave one out with odds below one in a million.
        Assert.Equal(Enumerable.Range(0, 9), Memorise(() => Index("stimButtons", "black")).Distinct().OrderBy(i => i));
    }

    [Fact]
    public void TheUnorderedGameTakesAnyOrderAndATileShownTwiceMustBeTappedTwice() {
        // SetAutoChangeLevel turns auto change on, so this custom game moves its level: 10 items
        // give Level 11 after a right round and Level 10 after a wrong one.
        Do("StartUnorderedTrainingButtonPress", "CustomGridPositionPress", "SetAutoChangeLevel");
        // Ten items on nine tiles: one tile comes twice at least.
        for (int i = 0; i < 9; i++) Do("ChangeLevel true");
        for (int i = 0; i < 19; i++) Do("ChangeTimePerItem false");
        Do("StartGame");

        var tiles = Memorise(() => Index("tileArray", "black"));
        // Tapping the distinct tiles in descending order shows that any order is accepted; the
        // repeats are still owed, so recall stands at the distinct count plus one of ten.
        var once = tiles.Distinct().OrderByDescending(t => t).ToList();
        foreach (var tile in once) Do($"StimButtonPress {tile}");
        Assert.Equal($"[Recall {once.Count + 1}/10]", Shows("currentStateText"));
        foreach (var tile in tiles.GroupBy(t => t).SelectMany(g => g.Skip(1))) Do($"StimButtonPress {tile}");
        // The round ends right only once every repeat has been tapped its extra times.
        Assert.Equal("Level 11", Shows("levelText"));

        tiles = Memorise(() => Index("tileArray", "black"));
        // The loop taps one more time than tiles[0] was shown: with two showings it taps three
        // times, and the surplus tap is wrong, lowering 11 to 10.
        for (int i = 0; i <= tiles.Count(t => t == tiles[0]); i++) Do($"StimButtonPress {tiles[0]}");
        Assert.Equal("Level 10", Shows("levelText"));
    }

    /// <summary>
    /// Names the active input panel by which first element is shown: image inputs, number tiles, or
    /// the position-and-colour inputs, read as the grid when gray and as colours otherwise; null
    /// when none is shown.
    /// </summary>
    static string Panel() =>
        Shows("imageInputArray[0]") != null ? "images" : Shows("numberTileArray[0]") != null ? "numbers" :
        Shows("posAndColorInputArray[0]") is string first ? (first == "gray" ? "grid" : "colors") : null;

    [Theory]
    [InlineData("StartTrainingButtonPress", false)]
    [InlineData("StartReverseTrainingButtonPress", true)]
    public void TheMixedGamesSwitchTheInputPanelToTheTypeOfTheItemAskedNext(string open, bool reverse) {
        // Three raises give a custom level of 4, and with auto change off the level still reads 4
        // after the round.
        Do(open, "CustomMixedPress", "ChangeLevel true", "ChangeLevel true", "ChangeLevel true", "StartGame");
        var items = Memorise(ReadMixed);
        // The reverse game asks for the items last first.
        if (reverse) items.Reverse();
        foreach (var item in items) {
            Assert.Equal(item.panel, Panel());
            Do(item.answer());
        }
        // Once the last item is answered no input panel is shown.
        Assert.Null(Panel());
        Assert.Equal("Level 4", Shows("levelText"));
    }
}
