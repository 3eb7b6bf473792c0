/*
 * Language picker window that plays a paper sound when shown. Each of seven buttons sets its
 * language, stores the result in the player data and saves it.
 */
using UnityEngine;
using UnityEngine.UI;
using utils;

internal class LangWnd : GuiScreen
{
    protected override void OnShow()
    {
        base.OnShow();

        ScreenManager.CurManager.PlaySound("info_paper");
    }

    /// <summary>
    /// Sets the language, saves it with the player, and then lets the base class handle the click.
    /// </summary>
    protected override void OnBtnClick(string btn, GuiScreen.ClickAction action)
    {
        // Any other button changes no language, but the current language is still stored and saved
        // before the base class handles the click.
        switch (btn)
        {
            case "btn_ru":
                Lang.Instance.SetLang(SystemLanguage.Russian);
                break;

            case "btn_fr":
                Lang.Instance.SetLang(SystemLanguage.French);
                break;

            case "btn_jp":
                Lang.Instance.SetLang(SystemLanguage.Japanese);
                break;

            case "btn_cn":
                Lang.Instance.SetLang(SystemLanguage.Chinese);
                break;

            case "btn_de":
                Lang.Instance.SetLang(SystemLanguage.German);
                break;

            case "btn_en":
                Lang.Instance.SetLang(SystemLanguage.English);
                break;

            case "btn_it":
                Lang.Instance.SetLang(SystemLanguage.Italian);
                break;
        }
        DataStorage.Player.Lang = Lang.Instance.CurLang;
        Saver.DoSave();

        base.OnBtnClick(btn, action);
    }

}
