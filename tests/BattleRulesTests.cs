using System.Linq;
using UnityEngine;
using Xunit;

/// <summary> The grid's rules, driven tick by tick while the start panel holds the battle. </summary>
public class GameFieldTests
{
    [Fact]
    public void SpawnOntoAnEnemyIsAbsorbedOrKillsItAndGoesOn()
    {
        var field = TestGame.StartPanel();
        var x = TestGame.EnemyAtRow(field, 5, 5);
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
        var field = TestGame.StartPanel();
        var x = TestGame.EnemyAtRow(field, enemy, 4);
        field.SpawnPlayer(x, player);
        TestGame.Ticks(field, 1);
        Assert.Equal(playerLeft, TestGame.Cells("player").Sum(c => c.Count));
        Assert.Equal(enemyLeft, TestGame.Cells("enemy").Sum(c => c.Count));
        if (playerLeft > 0)
            Assert.Equal(24 + x, TestGame.Cells("player").Single(c => c.Count > 0).CellPos);
        if (enemyLeft > 0)
            Assert.Equal(30 + x, TestGame.Cells("enemy").Single(c => c.Count > 0).CellPos);
        Assert.All(TestGame.Screen.GetComponentsInChildren<GameCell>(true).Where(c => !c.Visible), c => Assert.Equal(0, c.Count));
    }

    [Fact]
    public void StrikesThroughEitherEndScoreOrCostAHeart()
    {
        var field = TestGame.StartPanel();
        field.SpawnPlayer(2, 3);
        TestGame.Ticks(field, 6);
        Assert.DoesNotContain(TestGame.Cells("player"), c => c.Visible && c.Count > 0);
        TestGame.Run(3f);
        Assert.Equal("Score: 1000", TestGame.Text("txt_score"));

        Assert.True(TestGame.Shown("life2"));
        TestGame.EnemyAtRow(field, 2, 5);
        TestGame.Ticks(field, 1);
        Assert.False(TestGame.Shown("life2"));
        Assert.True(TestGame.Shown("life1"));
    }

    [Fact]
    public void EveryEmptyPlayerCellCountsAsAFlag()
    {
        var field = TestGame.StartPanel();
        field.SpawnPlayer(0, 1);
        field.SpawnPlayer(3, 1);
        TestGame.Ticks(field, 2);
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

    [Theory]
    [InlineData(false, "100")]
    [InlineData(true, "150")]
    public void StrikeBoostGivesFiftyEnergyPerEnemyStrike(bool boost, string energy)
    {
        var field = TestGame.StartPanel();
        DataStorage.Player.Boosts[3] = boost ? 1 : 0;
        TestGame.EnemyAtRow(field, 2, 5);
        TestGame.Ticks(field, 1);
        Assert.Equal(energy, Energy());
    }

    [Theory]
    [InlineData(false, "100")]
    [InlineData(true, "110")]
    public void KillBoostGivesTenEnergyPer100KillsPast200(bool boost, string energy)
    {
        var field = TestGame.StartPanel();
        DataStorage.Player.Boosts[4] = boost ? 1 : 0;
        var x = TestGame.EnemyAtRow(field, 250, 5);
        field.SpawnPlayer(x, 251);
        Assert.Equal(energy, Energy());
    }

    [Fact]
    public void PauseAndContinueByButtonsOrEscape()
    {
        TestGame.Start();
        TestGame.Battle();
        TestGame.Click("btn_pause");
        Assert.True(TestGame.Shown("node_pause"));
        Assert.False(TestGame.Shown("spawn_buttons"));
        TestGame.Click("btn_continue");
        Assert.False(TestGame.Shown("node_pause"));
        Assert.True(TestGame.Shown("spawn_buttons"));

        EnginePlayer.ReleaseKey(KeyCode.Escape);
        TestGame.Run(0.5f);
        Assert.True(TestGame.Shown("node_pause"));
        EnginePlayer.ReleaseKey(KeyCode.Escape);
        TestGame.Run(0.5f);
        Assert.False(TestGame.Shown("node_pause"));

        TestGame.Click("btn_pause");
        TestGame.Click("btn_menu");
        Assert.IsType<MenuWnd>(TestGame.Screen);
        TestGame.Click("btn_play");
        EnginePlayer.ReleaseKey(KeyCode.Escape);
        TestGame.Run(0.5f);
        Assert.IsType<MenuWnd>(TestGame.Screen);
    }
}
