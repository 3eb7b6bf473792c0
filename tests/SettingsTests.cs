/*
 * Tests the settings screen through its buttons and checks which choices outlast a restart. Where
 * that matters, a test keeps the save folder Start returns and starts again on it. SaveTests edits
 * the saved JSON by hand to show a changed save is reset.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// The music source sits under the screen manager, so it is found the same way on any screen.
    /// </summary>
    private static AudioSource Music()
    {
        return ScreenManager.CurManager.GetChild<AudioSource>("music");
    }

    [Fact]
    public void SoundAndMusicTogglesAreSavedAndMusicPausesAndResumes()
    {
        var save = TestGame.Start();
        TestGame.Click("btn_settings");
        Assert.True(Music().isPlaying);
        TestGame.Click("btn_music");
        TestGame.Click("btn_sound");
        Assert.False(TestGame.Shown("music_on"));
        Assert.False(TestGame.Shown("sound_on"));
        Assert.False(Music().isPlaying);
        // One 0.03 s frame instead of TestGame.Click's half second, so IsPlaySound is read right
        // after the click.
        EnginePlayer.Click("btn_site");
        EnginePlayer.Frame(0.03f);
        Assert.False(ScreenManager.CurManager.IsPlaySound("click"));
        // The site button still opens its address while sound is off.
        Assert.Contains("OpenURL: http://www.game-studio.example", TestGame.Log.ToString());

        // Both switches stay off after a restart on the same folder.
        TestGame.Start(save);
        TestGame.Click("btn_settings");
        Assert.False(TestGame.Shown("music_on"));
        Assert.False(TestGame.Shown("sound_on"));
        Assert.False(Music().isPlaying);
        // Music turned back on resumes playing, and with sound on the mail button's click sounds.
        TestGame.Click("btn_music");
        Assert.True(Music().isPlaying);
        TestGame.Click("btn_sound");
        EnginePlayer.Click("btn_mail");
        EnginePlayer.Frame(0.03f);
        Assert.True(ScreenManager.CurManager.IsPlaySound("click"));
    }

    [Fact]
    public void ChosenLanguageChangesTextsAndIsKeptAfterARestart()
    {
        var save = TestGame.Start();
        TestGame.Click("btn_settings");
        TestGame.Click("btn_lang");
        Assert.IsType<LangWnd>(TestGame.Screen);
        // Picking German returns to settings and at once changes the texts, the language name and
        // the flag sprite.
        TestGame.Click("btn_de");
        Assert.IsType<SettingsWnd>(TestGame.Screen);
        Assert.Equal("Deutsch", TestGame.Text("txt_lang"));
        Assert.Equal("Bestwert: 0", TestGame.Text("txt_best_score"));
        Assert.Equal("German", TestGame.Screen.GetChild<Image>("ico_flag").sprite.name);

        // The restart shows German without opening settings, so the choice was saved.
        TestGame.Start(save);
        Assert.Equal("Bestwert: 0", TestGame.Text("txt_best_score"));
    }

    [Fact]
    public void OtherGamesFromRemoteDefaultsAreListedAndOpenTheirAddress()
    {
        TestGame.Start();
        TestGame.Click("btn_settings");
        var items = TestGame.Screen.GetComponentsInChildren<OtherGameItem>();
        // Three items from remote defaults, none with its icon enabled.
        Assert.Equal(3, items.Length);
        Assert.All(items, i => Assert.False(i.GetChild<Image>("ico_game").enabled));
        // The "#2" item maps to OtherGames[1]; its click logs both analytics events and opens that
        // game's address.
        TestGame.Click("item(Clone)#2");
        var log = TestGame.Log.ToString();
        Assert.Contains("GameAnalytics: other_click:tpc", log);
        Assert.Contains("Analytics: other_click:tpc", log);
        Assert.Contains("OpenURL: " + DataStorage.OtherGames[1].Url, log);
    }

    [Fact]
    public void RemoveAdsPurchaseUnpaidChangesNothing()
    {
        TestGame.Start();
        TestGame.Click("btn_settings");
        // No purchase is approved, so the ad flag and the button stay.
        TestGame.Click("btn_disable_ads");
        Assert.False(DataStorage.Player.OffAdv);
        Assert.True(TestGame.Shown("btn_disable_ads"));
    }
}

public class SaveTests
{
    [Fact]
    public void PlayerIsKeptBetweenRunsAndAChangedSaveResetsScoreAndBoosts()
    {
        var save = TestGame.Start();
        DataStorage.Player.BestScore = 700;
        DataStorage.Player.Boosts[2] = 1;
        Saver.DoSave();

        TestGame.Start(save);
        Assert.Equal("Best score: 700", TestGame.Text("txt_best_score"));
        Assert.Equal(new[] { 0, 0, 1, 0, 0 }, DataStorage.Player.Boosts);

        var file = Path.Combine(save, "save.json");
        // Changing 700 to 900 in save.json outside the game makes the next start reset the best
        // score and every boost to 0.
        File.WriteAllText(file, File.ReadAllText(file).Replace("\"scores\":700", "\"scores\":900"));
        TestGame.Start(save);
        Assert.Equal("Best score: 0", TestGame.Text("txt_best_score"));
        Assert.All(DataStorage.Player.Boosts, b => Assert.Equal(0, b));
    }
}
