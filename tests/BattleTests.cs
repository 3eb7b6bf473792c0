using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
    [Fact]
    public void BattleFromPlayToGameOverSavesTheBestScore()
    {
        var save = TestGame.Start();
        TestGame.Battle();
        for (var lane = 1; lane <= 6; lane++)
            for (var i = 0; i < 5; i++)
                EnginePlayer.Click("btn_spawn(Clone)#" + lane);
        TestGame.Run(3f);
        Assert.Equal("70", TestGame.Text("txt_col"));
        Assert.Equal(6, TestGame.Cells("player").Count(c => c.Count == 5));

        for (var t = 0; t < 60 && !TestGame.Shown("node_end"); t++)
            TestGame.Run(5f);
        Assert.True(TestGame.Shown("node_end"));
        var score = TestGame.Text("txt_result");
        Assert.NotEqual("Score: 0", score);
        Assert.Equal(1, Enumerable.Range(0, 5).Count(i => TestGame.Shown("item" + i)));
        Assert.False(TestGame.Shown("spawn_buttons"));

        TestGame.Click("btn_replay");
        Assert.True(TestGame.Shown("node_start"));
        Assert.False(TestGame.Shown("node_end"));
        Assert.Equal("Score: 0", TestGame.Text("txt_score"));

        TestGame.Start(save);
        Assert.Equal(score.Replace("Score", "Best score"), TestGame.Text("txt_best_score"));
    }
}
