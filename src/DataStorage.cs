/*
 * Keeps game-wide state in static fields: the saved player, the language loader and a list of
 * promoted games. Load or LoadAsync must run before Player is read. Both build a Saver, create the
 * Player, register it with the saver and load the language, then set Loaded so later calls return
 * at once. Promoted-game entries are built from JSON, and each icon is fetched by a coroutine
 * started on DataLoader.Instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using utils;


static class DataStorage 
{
    private static readonly Lang _lang = new Lang();

    private static Saver _saver;

    public static List<OtherGame> OtherGames = new List<OtherGame>();

    public static Player Player;

    public static bool Loaded;

    public static void Load()
    {
        if(Loaded) return;
        _saver = new Saver(false);
        Player = new Player();
        _saver.AddWanter(Player);
        _lang.Load();
        Loaded = true;
    }

    public static IEnumerator LoadAsync()
    {
        // Loaded is checked only here and set only at the end, so two LoadAsync runs started
        // before either finishes both go through every step.
        if(Loaded) yield break;
        // Unlike Load, the language loads first here, and the remaining steps are spread over
        // separate frames.
        _lang.Load();
        yield return new WaitForEndOfFrame();
        _saver = new Saver(false);
        yield return new WaitForEndOfFrame();
        Player = new Player();
        yield return new WaitForEndOfFrame();
        _saver.AddWanter(Player);
        yield return new WaitForSeconds(0.1f);
        Loaded = true;
    }

    public static void LoadOtherGames(JSONArray ar)
    {
        for (int i = 0; i < ar.Count; i++)
        {
           OtherGame o = new OtherGame();
            o.Url = ar[i].GetKey("url", string.Empty);
            o.Name = ar[i].GetKey("name", string.Empty);
            DataLoader.Instance.StartCoroutine(o.LoadPictureEnumerator(ar[i].GetKey("icon", string.Empty)));
            OtherGames.Add(o);
        }
    }

    public static void AddOtherGame(JSONNode data)
    {
        // The list is capped at three entries and further calls are dropped without notice;
        // LoadOtherGames has no such cap.
        if (OtherGames.Count < 3)
        {
            OtherGame o = new OtherGame();
            o.Url = data.GetKey("url", string.Empty);
            o.Name = data.GetKey("name", string.Empty);
            DataLoader.Instance.StartCoroutine(o.LoadPictureEnumerator(data.GetKey("icon", string.Empty)));
            OtherGames.Add(o);
        }
    }
}
