/*
 * Settings screen. On start it looks up its child widgets by name. On show it fills a pool of
 * other-game items from DataStorage.OtherGames. It handles the buttons for sound, music, language,
 * ad removal and the two external links. Each sound or music toggle flips the player setting,
 * saves it and calls Update, which redraws every indicator from the current player data.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary> Экран с настройками. </summary>
internal class SettingsWnd : GuiScreen {
    private readonly System.Collections.Generic.List<OtherGameItem> _pool = new System.Collections.Generic.List<OtherGameItem>();

    private Text _lang;
    private Image _flag;

    private GameObject _soundOn, _musicOn, _btnRemoveAds;
    private Text _bestScore;
    private OtherGameItem _sample;


    protected override void OnStart() {
        base.OnStart();
        _lang = GetChild<Text>("txt_lang");
        _flag = GetChild<Image>("ico_flag");
        _soundOn = GetChild<Image>("sound_on").gameObject;
        _musicOn = GetChild<Image>("music_on").gameObject;
        _btnRemoveAds = GetChild<Button>("btn_disable_ads").gameObject;
        _bestScore = GetChild<Text>("txt_best_score");

        _sample = GetChild<OtherGameItem>("item");
    }


    protected override void OnShow() {
        base.OnShow();

        // The loop below indexes _pool directly, so it depends on ResizePool leaving one item for
        // each entry in OtherGames.
        Helper.ResizePool(_pool, _sample, DataStorage.OtherGames.Count);
        for (int i = 0; i < DataStorage.OtherGames.Count; i++) {
            _pool[i].Setup(DataStorage.OtherGames[i]);
        }

        Update();
    }


    protected override void OnBtnClick(string btn, ClickAction action) {
        if (btn == "btn_lang") {
            // Switching to the language node is delayed by 0.1 instead of happening within this
            // click.
            DelayedSwitch("lang", 0.1f);
        } else if (btn == "btn_sound") {
            DataStorage.Player.Sound = !DataStorage.Player.Sound;
            Saver.DoSave();
            Update();
        } else if (btn == "btn_music") {
            DataStorage.Player.Music = !DataStorage.Player.Music;
            Saver.DoSave();
            Update();
            // The music call comes after the toggle and the save, so it sees the new Music value.
            Manager.PlayMusic(string.Empty);
        } else if (btn == "btn_disable_ads") {
            // Starts the ad-removal purchase. Once Player.OffAdv is set, Update hides this button.
            DataLoader.InApp.InitiatePurchase("org.solmerex.sparta5");
        } else if (btn == "btn_site") {
            Application.OpenURL("http://www.game-studio.example");
        } else if (btn == "btn_mail") {
            Application.OpenURL("mailto:contact@game-studio.example");
        } else {
            base.OnBtnClick(btn, action);
        }
    }


    private void Update() {
        _soundOn.SetActive(DataStorage.Player.Sound);
        _musicOn.SetActive(DataStorage.Player.Music);

        // The label text and the flag sprite are both looked up by the current language's name;
        // for a language named X, the sprite path is "Flags/X".
        _lang.text = utils.Lang.Get(utils.Lang.Instance.CurLang.ToString());
        _flag.sprite = ResStorage.GetSprite("Flags/" + utils.Lang.Instance.CurLang);
        _bestScore.text = string.Format(utils.Lang.Get("txt_best_score"), DataStorage.Player.BestScore);

        // The remove-ads button stays visible only while ads are still on for the player.
        _btnRemoveAds.SetActive(!DataStorage.Player.OffAdv);
    }
}
