/*
 * Drives the booted game only through typed host commands and what named objects show. One test
 * walks from the main menu into the colours game. There it checks that the memorise phase showed
 * one colour from the nine recall tiles. The other test checks that bad commands each print
 * exactly one line and leave the round untouched.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class HostTests : Play {
    [Fact]
    public void BootOpensTheMainMenuAndTheColoursGameRunsItsMemorisePhase() {
        Assert.Equal("main_menu", Scene);
        Do("StartTrainingButtonPress");
        Assert.Equal("training_menu", Scene);
        Do("StartGamePress colors_scene");
        Assert.Equal("colors_scene", Scene);
        Assert.Equal("Level 1", Shows("levelText"));

        var colours = Memorise(() => Shows("displayImage"));

        Assert.Equal("[Recall 1/1]", Shows("currentStateText"));
        var tiles = new[] { "blue", "cyan", "gray", "green", "magenta", "red", "white", "yellow", "black" };
        Assert.Equal(tiles, Enumerable.Range(0, 9).Select(i => Shows($"tileArray[{i}]")));
        Assert.Contains(Assert.Single(colours), tiles);
    }

    [Fact]
    public void AnUnknownCommandMethodOrObjectPrintsOneLineAndChangesNothing() {
        Do("StartTrainingButtonPress", "StartGamePress colors_scene");
        for (int i = 0; i < 10; i++) {
            // Covers an unknown command, arguments the host rejects and an unknown object.
            // Repeating them ten times shows that errors never pile up output or advance the
            // memorise state, since no frame runs.
            foreach (var command in new[] { "fly", "StartGamePress main_menu", "StimButtonPress two", "tap nothing", "wait soon" }) {
                Assert.Single(Printed(() => Do(command)).Split('\n', StringSplitOptions.RemoveEmptyEntries));
            }
        }
        Assert.Equal("[Memorize 1/1]", Shows("currentStateText"));
    }
}
