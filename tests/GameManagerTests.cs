using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameManagerTests : IDisposable {
    readonly string prefs = Path.GetTempFileName();

    public void Dispose() => File.Delete(prefs);

    GameManager Boot() {
        Engine.Reset(prefs);
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        Engine.RunFrame(1 / 30f);
        return manager;
    }

    [Fact]
    public void StartOpensMainMenuAndRestoresSavedCustomSettings() {
        Engine.Reset(prefs);
        PlayerPrefs.SetInt("customLevel", 4);
        PlayerPrefs.SetFloat("customTimePerItem", 0.7f);
        PlayerPrefs.SetInt("customAutoChangeLevel", 1);
        PlayerPrefs.Save();

        var manager = Boot();

        Assert.Equal("main_menu", Engine.SceneName);
        Assert.Equal(4, manager.customLevel);
        Assert.Equal(0.7f, manager.customTimePerItem);
        Assert.True(manager.customAutoChangeLevel);
    }

    [Fact]
    public void WithNothingSavedTheCustomSettingsKeepTheirDefaults() {
        var manager = Boot();

        Assert.Equal("main_menu", Engine.SceneName);
        Assert.Equal(1, manager.customLevel);
        Assert.Equal(2.0f, manager.customTimePerItem);
        Assert.False(manager.customAutoChangeLevel);
    }
}
