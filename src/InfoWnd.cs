/*
 * Fills an info screen's caption and description from localized strings keyed by the number parsed
 * from the screen's show tag, then plays a paper sound.
 */
using UnityEngine.UI;
using utils;

internal class InfoWnd : GuiScreen {
    private Text _caption;
    private Text _description;

    #region GuiScreenFunctions

    protected override void OnStart() {
        base.OnStart();
        _caption = GetChild<Text>("txt_name");
        _description = GetChild<Text>("txt_desc");
    }

    protected override void OnShow() {
        base.OnShow();
        // For example, a tag of "2" selects txt_caption_info2 and txt_desc_info2.
        int tag = Helper.Parse(ShowTag);
        _caption.text = Lang.Get("txt_caption_info" + tag);
        _description.text = Lang.Get("txt_desc_info" + tag);
        ScreenManager.CurManager.PlaySound("info_paper", false);
    }

    #endregion
}
