/*
 * Starts the main scene by hand on an empty save folder to watch the loading screen. After 2 s
 * data is loaded, the game is still hidden and the dots show mixed alpha. By 6 s the game is
 * shown, the loading context is gone and the menu shows a best of 0.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void LoadingScreenGivesWayToTheMenuWithTheBestScore()
    {
        EnginePlayer.Reset();
        DataStorage.Loaded = false;
        Application.persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString("N"));
        var main = EnginePlayer.Load("main");
        var game = System.Array.Find(main.GetComponentsInChildren<Transform>(true), t => t.name == "game").gameObject;
        EnginePlayer.Run(2f);
        Assert.True(DataLoader.IsLoaded);
        Assert.False(game.activeSelf);
        var dots = System.Array.ConvertAll(main.GetComponentsInChildren<UnityEngine.UI.Image>(), i => i.color.a);
        Assert.Contains(1f, dots);
        Assert.Contains(dots, a => a < 1f);

        EnginePlayer.Run(4f);
        Assert.True(game.activeSelf);
        Assert.Null(main.GetComponentInChildren<LoadingContext>());
        Assert.IsType<MenuWnd>(TestGame.Screen);
        Assert.Equal("Best score: 0", TestGame.Text("txt_best_score"));
    }
}
