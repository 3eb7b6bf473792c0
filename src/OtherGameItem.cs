/*
 * Tile for another game. Setup binds an OtherGame, and the icon is refreshed every frame so a
 * sprite assigned later still shows. A click logs a design event and a custom analytics event with
 * the game's name, then opens its URL.
 */
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

internal class OtherGameItem : ExtMonoBeh
{
    private UnityEngine.UI.Image _icon;
    private OtherGame _game;

    private void Awake()
    {
        _icon = this.GetChild<UnityEngine.UI.Image>("ico_game");
        var btn = GetComponentInChildren<UnityEngine.UI.Button>();
        btn.onClick.AddListener(() =>
                                {
                                    GameAnalytics.NewDesignEvent("other_click:" + _game.Name);
                                    UnityEngine.Analytics.Analytics.CustomEvent("other_click:" + _game.Name);
                                    Application.OpenURL(_game.Url);
                                });
    }

    public void Setup(OtherGame game)
    {
        _game = game;
        Update();
    }

    private void Update()
    {
        if (_icon != null)
        {
            _icon.sprite = _game != null ? _game.Icon : null;
            // The icon is hidden when there is no game or no sprite.
            _icon.enabled = _game != null && _game.Icon != null;
        }
    }
}
