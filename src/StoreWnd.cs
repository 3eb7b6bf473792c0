/*
 * Store window. On start it collects five store items and several widgets by child name. On show
 * it fills the best score and the other-games list. Back taps close an open info panel before
 * leaving the window. The restore-purchases button, present only on Apple platforms, asks the
 * Apple store extension to restore earlier transactions.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary> Окно с магазином. </summary>
internal class StoreWnd : GuiScreen {
    /// <summary>
    /// The store has five fixed slots, filled from the children named item0 through item4.
    /// </summary>
    private readonly StoreItem[] _stores = new StoreItem[5];
    private readonly System.Collections.Generic.List<OtherGameItem> _pool = new System.Collections.Generic.List<OtherGameItem>();

    private Text _bestScore;
    private GameObject _ourgames, _btnRestore;
    private OtherGameItem _sample;


    protected override void OnStart() {
        base.OnStart();
        for (int i = 0; i < _stores.Length; i++) {
            _stores[i] = GetChild<StoreItem>("item" + i);
        }

        _bestScore = GetChild<Text>("txt_best_score");
        _sample = GetChild<OtherGameItem>("item");
        _ourgames = GetChild<Text>("txt_our_game").gameObject;
        _btnRestore = GetChild<Button>("btn_restore purchases").gameObject;
    }


    protected override void OnShow() {
        base.OnShow();
        _bestScore.text = string.Format(utils.Lang.Get("txt_best_score"), DataStorage.Player.BestScore);

        // The loop depends on ResizePool leaving one pooled item for each entry in OtherGames.
        Helper.ResizePool(_pool, _sample, DataStorage.OtherGames.Count);
        for (int i = 0; i < DataStorage.OtherGames.Count; i++) {
            _pool[i].Setup(DataStorage.OtherGames[i]);
        }

        // The restore button shows only on iPhone and macOS players, where it takes the place of
        // the other-games caption.
        _btnRestore.SetActive(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer);
        _ourgames.SetActive(!_btnRestore.activeSelf);
    }


    public void OnBackTap() {
        // Back first hides an open info node, and leaves the window only when no info node is
        // open.
        if (GetNode("node_info").activeSelf) {
            GetNode("node_info").GetComponent<InfoWnd>().DelayedHideNode();
        } else {
            DelayedMoveBack();
        }
    }


    protected override void OnBtnClick(string btn, ClickAction action) {
        if (btn == "btn_restore purchases") {
            var apple = DataLoader.InAppExt.GetExtension<IAppleExtensions>();
            // The callback only logs the result; it changes nothing on this screen.
            apple.RestoreTransactions(result => { Helper.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore."); });
        } else {
            base.OnBtnClick(btn, action);
        }
    }
}
