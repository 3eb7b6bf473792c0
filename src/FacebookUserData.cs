/*
 * Represents one Facebook user and loads its first name and avatar through a chain of Graph API
 * calls. Update asks for first_name only when logged in. OnUserInfo parses the reply, and the JSON
 * overload of Update stores the name and requests a 128-pixel picture URL. OnAvatarLoad then
 * starts a coroutine that downloads the image into a Sprite. The stored callback gets the entry
 * itself at whichever step the chain stops; when not logged in, it is not called at all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;


class FacebookUserData
{
    public string Vid;
    public string Name;
    public Sprite Avatar;
    public int Scores;
    public bool IsFriend;
    /// <summary>
    /// Set true when a fetch starts or server data is applied; the constructor writes false after
    /// calling Update, so a new entry starts inactive even when its fetch began.
    /// </summary>
    public bool IsActive;
    private UnityAction<FacebookUserData> _onComplete;

    public FacebookUserData(string vid, UnityAction<FacebookUserData> onComplete)
    {
        Vid = vid;
        Update(onComplete);
        IsActive = false;
    }

    /// <summary>
    /// Replaces any earlier callback, so only the latest caller is notified.
    /// </summary>
    public void Update(UnityAction<FacebookUserData> onComplete = null)
    {
        _onComplete = onComplete;
        if (FB.IsLoggedIn)
        {
            IsActive = true;
            FB.API("/" + Vid + "?fields=first_name",
               HttpMethod.GET, OnUserInfo);
        }
    }


    void OnUserInfo(IGraphResult result)
    {
        Helper.Log(result.RawResult);
        var data = utils.JSON.Parse(result.RawResult);
        Update(data);
    }

    IEnumerator LoadPictureEnumerator(string url)
    {
        // Staggers downloads by 0.7 s times (Helper.Parse(Vid) mod 10) plus up to 1 s at random; a
        // parsed value of 123 gives 3, which means a wait of 2.1 to 3.1 s.
        yield return new WaitForSeconds(0.7f*(Helper.Parse(Vid)%10) + Random.Range(0f, 1f));
        url = Helper.RemoveAll(url, '\\');
        Helper.Log(url);
        var www = new WWW(url);
        yield return www;
        Texture2D t = www.texture;
        www.Dispose();
        // When the texture is null, Avatar keeps its previous value; the callback runs either way.
        if (t != null) Avatar = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
        if (_onComplete != null)
        {
            _onComplete.Invoke(this);
        }
    }

    void OnAvatarLoad(IGraphResult result)
    {
        Helper.Log("OnAvatarLoad result: " + result.RawResult);
        if (result.Error != null)
        {
            if (_onComplete != null) _onComplete.Invoke(this);
            return;
        }
        var pic = utils.JSON.Parse(result.RawResult)["data"];
        // The coroutine needs DataLoader.Instance to host it; without that, or without a url, the
        // callback runs at once with no avatar.
        if (pic["url"] != null && DataLoader.Instance != null) DataLoader.Instance.StartCoroutine(LoadPictureEnumerator(pic["url"].Value));
        else if (_onComplete != null)
        {
            _onComplete.Invoke(this);
        }
    }


    void Update(utils.JSONNode data)
    {
        // A reply without an id ends the chain and notifies the caller with the name unchanged.
        if (data["id"] != null)
        {
            Name = data.GetKey("first_name", string.Empty);
            FB.API("/" + Vid + "/picture?g&width=128&height=128&redirect=false",
                HttpMethod.GET, OnAvatarLoad);
        }
        else if (_onComplete != null)
        {
            _onComplete.Invoke(this);
        }
    }

    /// <summary>
    /// Applies a name from the game server; when this entry is the local player, the name also goes
    /// to Player.SetName, which saves and resends the score.
    /// </summary>
    public void SetupFromServer(string n)
    {
        if (!string.IsNullOrEmpty(n))
        {
            Name = n;
            if (!string.IsNullOrEmpty(Vid) && Vid == DataStorage.Player.Vid)
            {
                DataStorage.Player.SetName(n);
            }
        }
        IsActive = true;
    }
}
