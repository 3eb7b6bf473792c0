/*
 * Facebook leaderboard screen. On show it sorts FacebookData.Users, fills a pool of player rows,
 * highlights and scrolls to the current player's row, and fades the panel in. When Facebook is
 * initialized but the user is not logged in, a login button and a dark overlay appear and the list
 * is drawn at 0.4 alpha. A successful login stores the Facebook user id as the player's Vid,
 * fetches the player's name and shows the window again. Logging out returns to the previous
 * screen.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <summary> Меню Статистики. </summary>
internal class Top100Wnd : GuiScreen {
    /// <summary>
    /// The capacity of 100 matches the size of a top-100 list, but the list can still grow beyond
    /// it.
    /// </summary>
    private readonly System.Collections.Generic.List<MenuPlayerItem> _pool = new System.Collections.Generic.List<MenuPlayerItem>(100);

    private MenuPlayerItem _sample;
    private GridLayoutGroup _grid;
    private ScrollRect _scroller;
    private CanvasGroup _group, _content;
    private ExtMonoBeh _logout;
    private Button _login;
    private Image _black, _blackActive;


    protected override void OnStart() {
        base.OnStart();
        _sample = GetChild<MenuPlayerItem>("player");
        _group = GetChild<CanvasGroup>("fon");
        _logout = GetChild<ExtMonoBeh>("btn_facebook_logout");
        _login = GetChild<Button>("btn_facebook");
        _black = GetChild<Image>("black");
        _grid = GetChild<GridLayoutGroup>("content");
        _scroller = GetChild<ScrollRect>("fon");
        _content = GetChild<CanvasGroup>("content");
        _blackActive = GetChild<Image>("black_active");
    }


    protected override void OnShow() {
        base.OnShow();

        Refresh();

        _group.alpha = 0;
        new TweenFade(0.6f, _group, 1f).DoAlive();

        _logout.Visible = FB.IsLoggedIn;
        _login.gameObject.SetActive(!FB.IsLoggedIn && FB.IsInitialized);
        _black.gameObject.SetActive(_login.gameObject.activeSelf);
        _blackActive.gameObject.SetActive(!_login.gameObject.activeSelf);
        _content.alpha = _login.gameObject.activeSelf ? 0.4f : 1;
    }


    private void Refresh() {
        FacebookData.DoSort();
        var cnt = FacebookData.Users.Count;
        Helper.ResizePool(_pool, _sample, cnt);
        for (var i = 0; i < cnt; i++) {
            _pool[i].Setup(i);
            // Every row is reset to colour 0 first, so only the current player's row keeps the
            // highlight colour 1.
            _pool[i].SetColor(0);

            // The current player is matched by Vid. If no row matches, the scroll position stays
            // as it was.
            if (FacebookData.Users[i].Vid == DataStorage.Player.Vid)
                ShowItem(i);
        }
    }


    private void ShowItem(int idx) {
        _pool[idx].SetColor(1);
        var delta = _grid.cellSize.y + _grid.spacing.y;
        var rt = _grid.transform.parent.GetComponent<RectTransform>();

        // This is the number of rows that fit in half the viewport height.
        var viewPortVis = rt.rect.height * 0.5f / delta;

        var normalPos = 1f;
        // Rows inside the first half-viewport keep the list at the top. Example: rows of 100 with
        // no spacing in a 500-high viewport give viewPortVis 2.5. With 20 users, index 10 gives 1
        // - 8/15 ≈ 0.47. Values below 0 are clamped to the bottom.
        if (idx > viewPortVis) {
            normalPos = 1 - (idx - viewPortVis + 0.5f) / (FacebookData.Users.Count - viewPortVis * 2);
            if (normalPos < 0) normalPos = 0;
        }

        _scroller.verticalNormalizedPosition = normalPos;
    }


    protected override void OnBtnClick(string btn, ClickAction action) {
        if (btn == "btn_facebook") {
            var perms = new System.Collections.Generic.List<string> {"public_profile"};
            // Only public_profile is requested. OnLoginFacebook runs whether or not the login
            // succeeds.
            FB.LogInWithReadPermissions(perms, OnLoginFacebook);
        } else if (btn == "btn_facebook_logout") {
            FB.LogOut();
            // After logout the window switches back after 0.1, so no leaderboard is shown without
            // a login.
            DelayedSwitch("_back_", 0.1f);
        } else {
            base.OnBtnClick(btn, action);
        }
    }
    

    private void OnLoginFacebook(ILoginResult result) {
        if (FB.IsLoggedIn) {
            DataStorage.Player.Vid = result.AccessToken.UserId;
            Helper.Log(DataStorage.Player.Vid);
            
            // The name is saved in its own callback, while the save below stores the new Vid
            // straight away.
            FacebookData.LoadUserInfo(DataStorage.Player.Vid, x => {
                if (!string.IsNullOrEmpty(x.Name)) {
                    DataStorage.Player.SetName(x.Name);
                    Saver.DoSave();        
                }
            });

            Saver.DoSave();
        }
        // The same button, overlay and alpha rules used in OnShow are applied again, so the screen
        // matches the new login state.
        _login.gameObject.SetActive(!FB.IsLoggedIn && FB.IsInitialized);
        _black.gameObject.SetActive(_login.gameObject.activeSelf);
        _blackActive.gameObject.SetActive(!_login.gameObject.activeSelf);
        _content.alpha = _login.gameObject.activeSelf ? 0.4f : 1;
        _logout.Visible = FB.IsLoggedIn;
        // Calling OnShow again runs Refresh, which highlights and scrolls to the newly logged-in
        // player.
        if(FB.IsLoggedIn) OnShow();
    }
}
