/*
 * Checks that booting lands on main_menu and that GameManager restores saved custom settings, or
 * keeps 1, 2.0 and false when none are saved.
 */
using UnityEngine;
using Xunit;

public class GameManagerTests : Play {
    [Fact]
    public void StartOpensMainMenuAndRestoresSavedCustomSettings() {
        PlayerPrefs.SetInt("customLevel", 4);
        PlayerPrefs.SetFloat("customTimePerItem", 0.7f);
        PlayerPrefs.SetInt("customAutoChangeLevel", 1);
        // Saving is needed because Boot resets PlayerPrefs, which drops unsaved values and rereads
        // the file.
        PlayerPrefs.Save();

        Program.Boot(prefs);

        Assert.Equal("main_menu", Scene);
        Assert.Equal((4, 0.7f, true), (Manager.customLevel, Manager.customTimePerItem, Manager.customAutoChangeLevel));
    }

    [Fact]
    public void WithNothingSavedTheCustomSettingsKeepTheirDefaults() {
        Assert.Equal("main_menu", Scene);
        Assert.Equal((1, 2.0f, false), (Manager.customLevel, Manager.customTimePerItem, Manager.customAutoChangeLevel));
    }
}
