/*
 * Describes one promoted game by name, link and icon, and downloads the icon in a coroutine that
 * callers start on a MonoBehaviour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class OtherGame
{
    public Sprite Icon;
    public string Url;
    public string Name;

    public OtherGame()
    {}

    public IEnumerator LoadPictureEnumerator(string url)
    {
        url = Helper.RemoveAll(url, '\\');
        Helper.Log(url);

        var www = new WWW(url);
        yield return www;
        // Icon is set only when the request reports no error; otherwise it keeps its previous
        // value.
        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D t = www.texture;
            if (t != null) Icon = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
        }
        www.Dispose();
    }
}
