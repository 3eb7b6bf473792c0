/*
 * Drives the main menu end to end. It seeds four users' scores into FacebookData, then reads the
 * top-three list after a trip to the store and back. It follows each button and finally releases
 * Escape to request quit.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void MenuShowsTheTopThreeAndItsButtonsLeadOnAndEscapeQuits()
    {
        TestGame.Start();
        // Four users for three rows: the lowest score must drop out and the rest rank by score,
        // not by input order.
        foreach (var (vid, name, score) in new[] { ("7", "Ann", 70), ("8", "Bob", 900), ("9", "Cid", 300), ("10", "Dan", 10) })
        {
            FacebookData.LoadUserInfo(vid, null);
            FacebookData.GetUserInfo(vid).Scores = score;
            FacebookData.GetUserInfo(vid).SetupFromServer(name);
        }
        // The list is read after returning from the store, so the menu is built after the scores
        // were set.
        TestGame.Click("btn_store");
        TestGame.Click("btn_back");
        Assert.IsType<MenuWnd>(TestGame.Screen);
        var rows = TestGame.Screen.GetComponentsInChildren<MenuPlayerItem>();
        Assert.Equal(new[] { "Bob", "Cid", "Ann" }, rows.Select(r => r.GetChild<UnityEngine.UI.Text>("txt_name").text));
        Assert.Equal(new[] { "1", "2", "3" }, rows.Select(r => r.GetChild<UnityEngine.UI.Text>("txt_num").text));

        TestGame.Click("btn_like");
        TestGame.Click("btn_group");
        // Each social button logs one OpenURL line with an https address; counting lines requires
        // exactly two opens.
        Assert.Equal(2, TestGame.Log.ToString().Split('\n').Count(l => l.StartsWith("OpenURL: https://")));
        TestGame.Click("player#3");
        Assert.IsType<Top100Wnd>(TestGame.Screen);
        TestGame.Click("btn_back");
        TestGame.Click("btn_settings");
        Assert.IsType<SettingsWnd>(TestGame.Screen);
        TestGame.Click("btn_back");

        EnginePlayer.ReleaseKey(KeyCode.Escape);
        EnginePlayer.Frame(0.03f);
        Assert.True(Application.quitRequested);
    }
}
