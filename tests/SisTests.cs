/*
 * Exercises SIS behaviours on objects built in code, advancing time with Engine.RunFrame. The
 * tests cover UpdateFunds counting its label toward a DBManager total, Spin rotating, and
 * UIButtonScene loading a scene by name. The game is still booted by Play, which the last test
 * needs for its menus.
 */
using System;
using System.IO;
using SIS;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SisTests : Play {
    /// <summary>An UpdateFunds object, wired and enabled as a scene would be, with a DBManager beside it.</summary>
    static UpdateFunds Funds(int funds) {
        new GameObject("DBManager").AddComponent<DBManager>();
        DBManager.SetFunds("coins", funds);
        var o = new GameObject("funds");
        // Inactive while label and currency are set, so the enable-time refresh runs only once the
        // object is wired.
        o.SetActive(false);
        var updateFunds = o.AddComponent<UpdateFunds>();
        updateFunds.label = new GameObject("label").AddComponent<Text>();
        updateFunds.currency = "coins";
        o.SetActive(true);
        return updateFunds;
    }

    [Fact]
    public void UpdateFundsCountsToTheNewTotalOverItsDurationAndEndsOnIt() {
        var funds = Funds(100);
        Assert.Equal("100", funds.label.text);

        DBManager.SetFunds("coins", 200);
        Engine.RunFrame(0.5f);
        // After the first half-second the label has moved a quarter of the 100 gap, to 125. Three
        // more half-second frames reach and hold 200.
        Assert.Equal("125", funds.label.text);
        for (int i = 0; i < 3; i++) Engine.RunFrame(0.5f);
        Assert.Equal("200", funds.label.text);
    }

    [Fact]
    public void UpdateFundsDropsUpdatesWhileInactiveAndShowsTheFreshTotalWhenEnabled() {
        var funds = Funds(100);
        funds.gameObject.SetActive(false);
        DBManager.SetFunds("coins", 300);
        Engine.RunFrame(0.5f);
        // The change made while inactive never reaches the label, even across a frame.
        Assert.Equal("100", funds.label.text);
        funds.gameObject.SetActive(true);
        // Enabling shows the current total at once, without running a frame.
        Assert.Equal("300", funds.label.text);
    }

    [Fact]
    public void SpinTurnsByRotationsPerSecondTimes360APerSecond() {
        var spin = new GameObject("spinner").AddComponent<Spin>();
        for (int i = 0; i < 4; i++) Engine.RunFrame(0.25f);
        // Four quarter-second frames make one second, so the z angle is -0.1 × 360 = -36 degrees,
        // compared to three decimal places.
        Assert.Equal(-0.1f * 360, spin.transform.localEulerAngles.z, 3);
    }

    [Fact]
    public void UIButtonSceneLoadsTheNamedSceneAndIgnoresAnEmptyName() {
        Do("StartTrainingButtonPress", "StatsButtonPress");
        GameObject.Find("UIButtonScene").GetComponent<UIButtonScene>().LoadScene("");
        // The frame gives any load a chance to happen, yet the empty name leaves stats_scene in
        // place.
        Program.Frame();
        Assert.Equal("stats_scene", Scene);
        Do("LoadScene training_menu");
        Assert.Equal("training_menu", Scene);
    }
}
