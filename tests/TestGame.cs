using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary> Starts the program as the host does, on a fresh scene and its own save folder. </summary>
internal static class TestGame
{
    public static StringWriter Log = new StringWriter();

    /// <summary> A fresh start: a new save folder unless one is given to start again on. </summary>
    public static string Start(string saveDir = null, int seed = 1)
    {
        EnginePlayer.Reset();
        DataStorage.Loaded = false;
        DataStorage.OtherGames.Clear();
        FacebookData.Users.Clear();
        GameWnd.StartMana = 100;
        saveDir = saveDir ?? Path.Combine(Path.GetTempPath(), "lanebattle-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = saveDir;
        UnityEngine.Random.InitState(seed);
        Log = new StringWriter();
        Console.SetOut(Log);
        EnginePlayer.Load("main");
        EnginePlayer.Run(4.5f);
        return saveDir;
    }

    public static void Run(float seconds) { EnginePlayer.Run(seconds); }

    public static void Click(string button)
    {
        EnginePlayer.Click(button);
        EnginePlayer.Run(0.5f);
    }

    public static GuiScreen Screen { get { return ScreenManager.CurManager.CurScreen; } }

    /// <summary> The text of the active Text of that name. </summary>
    public static string Text(string name)
    {
        return Screen.GetComponentsInChildren<Text>().First(t => t.name == name).text;
    }

    public static bool Shown(string name)
    {
        var node = Screen.GetNode(name);
        return node != null && node.activeInHierarchy;
    }

    /// <summary> The battle, started from the menu's play button with the start panel closed. </summary>
    public static GameWnd Battle()
    {
        Click("btn_play");
        Click("btn_start");
        return (GameWnd)Screen;
    }

    public static GameCell[] Cells(string kind)
    {
        return Screen.GetComponentsInChildren<GameCell>().Where(c => c.name == kind + "(Clone)").ToArray();
    }

    public static GameCell Cell(string kind, int cellPos)
    {
        return Cells(kind).FirstOrDefault(c => c.CellPos == cellPos && c.Count > 0);
    }

    /// <summary> The battle's start panel, which holds the battle while a test drives the grid. </summary>
    public static GameField StartPanel()
    {
        Start();
        Click("btn_play");
        return Screen.GetComponentInChildren<GameField>();
    }

    public static void Ticks(GameField field, int count)
    {
        for (var i = 0; i < count; i++)
        {
            field.OnTick();
            Run(3f);
        }
    }

    /// <summary> An enemy of that count brought down to the row; gives its column. </summary>
    public static int EnemyAtRow(GameField field, int count, int row)
    {
        field.SpawnEnemy(count);
        var x = Cells("enemy").Single().CellPos;
        Ticks(field, row);
        Assert.Equal(count, Cell("enemy", row * 6 + x).Count);
        return x;
    }
}
