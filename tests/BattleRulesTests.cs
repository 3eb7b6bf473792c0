using System.Linq;
using UnityEngine;
using Xunit;

/// <summary> The grid's rules, driven tick by tick while the start panel holds the battle. </summary>
public class GameFieldTests
{
    private static GameField StartPanel()
    {
        TestGame.Start();
        TestGame.Click("btn_play");
        return TestGame.Screen.GetComponentInChildren<GameField>();
    }

    private static void Ticks(GameField field, int count)
    {
        for (var i = 0; i < count; i++)
        {
            field.OnTick();
            TestGame.Run(2f);
        }
    }

    /// <summary> An enemy of that count brought down to the row; gives its column. </summary>
    private static int EnemyAtRow(GameField field, int count, int row)
    {
        field.SpawnEnemy(count);
        var x = TestGame.Cells("enemy").Single().CellPos;
        Ticks(field, row);
        Assert.Equal(count, TestGame.Cell("enemy", row * 6 + x).Count);
        return x;
    }

    [Fact]
    public void SpawnOntoAnEnemyIsAbsorbedOrKillsItAndGoesOn()
    {
        var field = StartPanel();
        var x = EnemyAtRow(field, 5, 5);
        field.SpawnPlayer(x, 2);
        Assert.Equal(3, TestGame.Cell("enemy", 30 + x).Count);
        Assert.Null(TestGame.Cell("player", 30 + x));

        field.SpawnPlayer(x, 5);
        TestGame.Run(2f);
        Assert.Null(TestGame.Cell("enemy", 30 + x));
        Assert.Equal(2, TestGame.Cell("player", 30 + x).Count);
    }

    [Theory]
    [InlineData(7, 4, 3, 0)]
    [InlineData(3, 4, 0, 1)]
    [InlineData(4, 4, 0, 0)]
    public void FightsAreWonLostOrDrawnByCount(int player, int enemy, int playerLeft, int enemyLeft)
    {
        var field = StartPanel();
        var x = EnemyAtRow(field, enemy, 4);
        field.SpawnPlayer(x, player);
        Ticks(field, 1);
        Assert.Equal(playerLeft, TestGame.Cells("player").Sum(c => c.Count));
        Assert.Equal(enemyLeft, TestGame.Cells("enemy").Sum(c => c.Count));
        if (playerLeft > 0)
            Assert.Equal(24 + x, TestGame.Cells("player").Single(c => c.Count > 0).CellPos);
        if (enemyLeft > 0)
            Assert.Equal(30 + x, TestGame.Cells("enemy").Single(c => c.Count > 0).CellPos);
    }

    [Fact]
    public void StrikesThroughEitherEndScoreOrCostAHeart()
    {
        var field = StartPanel();
        field.SpawnPlayer(2, 3);
        Ticks(field, 6);
        Assert.DoesNotContain(TestGame.Cells("player"), c => c.Visible && c.Count > 0);
        TestGame.Run(3f);
        Assert.Equal("Score: 1000", TestGame.Text("txt_score"));

        Assert.True(TestGame.Shown("life2"));
        EnemyAtRow(field, 2, 5);
        Ticks(field, 1);
        Assert.False(TestGame.Shown("life2"));
        Assert.True(TestGame.Shown("life1"));
    }

    [Fact]
    public void EveryEmptyPlayerCellCountsAsAFlag()
    {
        var field = StartPanel();
        field.SpawnPlayer(0, 1);
        field.SpawnPlayer(3, 1);
        Ticks(field, 2);
        Assert.Equal(4, field.GetPlayerFlagsCount());
    }
}

/// <summary> Energy, rewards, the boosts and the panels of the battle screen. </summary>
public class GameWndTests
{
    private static string Energy()
    {
        TestGame.Run(3f);
        return TestGame.Text("txt_col");
    }

    [Fact]
    public void HoldingALaneSpendsAllEnergyAndNoMore()
    {
        TestGame.Start();
        TestGame.Battle();
        EnginePlayer.Press("btn_spawn(Clone)#4");
        TestGame.Run(4f);
        EnginePlayer.Release("btn_spawn(Clone)#4");
        EnginePlayer.Click("btn_spawn(Clone)#4");
        Assert.Equal("0", Energy());
        Assert.Equal(100, TestGame.Cell("player", 33).Count);
    }

    [Fact]
    public void FlagsLeftBehindGiveEnergyAfterTheTick()
    {
        TestGame.Start();
        TestGame.Battle();
        EnginePlayer.Click("btn_spawn(Clone)#1");
        TestGame.Run(8f);
        Assert.Equal("+1", TestGame.Text("txt_flag_add"));
        Assert.Equal("100", Energy());
    }

    [Fact]
    public void RewardedVideoOnTheStartPanelGivesTwentyEnergyOnce()
    {
        TestGame.Start();
        TestGame.Click("btn_play");
        TestGame.Click("btn_start_video");
        Assert.Equal("120", Energy());
        Assert.False(TestGame.Shown("btn_start_video"));
    }

    [Theory]
    [InlineData(-1, "100", true)]
    [InlineData(0, "150", true)]
    [InlineData(1, "100", false)]
    public void BoostsGiveStartEnergyOrAFourthHeart(int boost, string energy, bool threeHearts)
    {
        TestGame.Start();
        if (boost >= 0)
            DataStorage.Player.Boosts[boost] = 1;
        TestGame.Click("btn_play");
        Assert.Equal(energy, Energy());
        Assert.True(TestGame.Shown("life2"));
        Assert.Equal(!threeHearts, TestGame.Shown("life3"));
    }

    [Theory]
    [InlineData(false, "100")]
    [InlineData(true, "110")]
    public void PointsBoostGivesTenEnergyPer5000Points(bool boost, string energy)
    {
        TestGame.Start();
        DataStorage.Player.Boosts[2] = boost ? 1 : 0;
        TestGame.Click("btn_play");
        var field = TestGame.Screen.GetComponentInChildren<GameField>();
        for (var lane = 0; lane < 6; lane++)
            field.SpawnPlayer(lane, 1);
        for (var i = 0; i < 7; i++)
        {
            field.OnTick();
            TestGame.Run(3f);
        }
        Assert.Equal(energy, Energy());
        Assert.Equal("Score: 6000", TestGame.Text("txt_score"));
    }
}
