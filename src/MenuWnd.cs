/*
 * Main menu that shows the best score and the top three leaderboard rows, and switches to the game
 * or rating screens. OnStart clones the one row in the layout up to three. OnShow sorts the list
 * and fills the rows. If the local best score is higher than the player's entry in the list,
 * OnShow raises that entry and sorts again.
 */
using UnityEngine;
using UnityEngine.UI;
using utils;
using Image = UnityEngine.UI.Image;

internal class MenuWnd : GuiScreen
{
    private readonly MenuPlayerItem[] _top3 = new MenuPlayerItem[3];

    private UnityEngine.UI.Text _bestScore;

    protected override void OnStart()
    {
        base.OnStart();

        _bestScore = this.GetChild<UnityEngine.UI.Text>("txt_best_score");
        _top3[0] = this.GetChild<MenuPlayerItem>("player");
        // Clones keep the name "player", which OnBtnClick maps to the rating screen. Each clone
        // also gets its own listener that switches there after 0.1 s.
        for (int i = 1; i < _top3.Length; i++)
        {
            _top3[i] = _top3[0].Clone<MenuPlayerItem>();
            _top3[i].name = "player";
            _top3[i].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                DelayedSwitch("rating", 0.1f);
            });
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        _bestScore.text = string.Format(Lang.Get("txt_best_score"), DataStorage.Player.BestScore);

        FacebookData.DoSort();

        for (int i = 0; i < _top3.Length; i++)
        {
            _top3[i].Setup(i);
        }

        if (DataStorage.Player != null)
        {
            FacebookUserData user = FacebookData.GetUserInfo(DataStorage.Player.Vid);
            // Only raises the stored score and never lowers it. The rows pick up the change
            // through their per-frame Update.
            if (user != null && user.Scores < DataStorage.Player.BestScore)
            {
                user.Scores = DataStorage.Player.BestScore;
                FacebookData.DoSort();
            }
        }
    }

    protected override void OnBtnClick(string btn, GuiScreen.ClickAction action)
    {
        if (btn == "btn_play")
        {
            // Configures real-time play before switching: tick period 8, 100 starting mana, and
            // turn-based mode off.
            GameWnd.TickPeriod = 8;
            GameWnd.StartMana = 100;
            GameWnd.TurnBase = false;

            DelayedSwitch("game");
        }
        else if (btn == "btn_like")
        {
            Application.OpenURL("https://play.google.com/store/apps/details?id=org.solmerex.sparta");
        }
        else if (btn == "player" || btn == "btn_the_best")
        {
            DelayedSwitch("rating");
        }
        else if (btn == "btn_group")
        {
            Application.OpenURL("https://www.facebook.com/Fudogorg-173101046159873/");
        }
        else
        {
            base.OnBtnClick(btn, action);
        }
    }
}
