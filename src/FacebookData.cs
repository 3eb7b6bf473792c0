/*
 * Keeps a static cache of Facebook users keyed by id and fills it through Graph API calls. Startup
 * initialises the SDK. LoadUserInfo returns a cached entry or creates one that fetches its own
 * name and avatar. LoadFriendsInfo pages through the friends list 25 at a time, marking cached
 * users as friends and adding unseen ones. DoSort orders the shared list by score.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;


class FacebookData
{
    /// <summary>
    /// Offset of the current friends page; LoadFriendsInfo resets it to 0 and OnAppFriends advances
    /// it by 25 per page.
    /// </summary>
    private static int _friendsOffset = 0;
    private static readonly List<FacebookUserData> _users = new List<FacebookUserData>();
    public FacebookData()
    {}

    public static void Startup()
    {
        FB.Init(OnFacebookInitComplete);
    }

    static void OnFacebookInitComplete()
    {
        string s = string.Format("OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'", FB.IsLoggedIn, FB.IsInitialized);
        Helper.Log(s);
        if (AccessToken.CurrentAccessToken != null) Helper.Log(AccessToken.CurrentAccessToken.ToString());
    }

    /// <summary>
    /// An unknown id creates and caches an entry whose constructor starts the fetch. A cached entry
    /// without a name retries the fetch with the new callback. A named entry invokes the callback
    /// at once, or does nothing when the callback is null.
    /// </summary>
    public static void LoadUserInfo(string vid, UnityAction<FacebookUserData> onComplete)
    {
        FacebookUserData f = GetUserInfo(vid);
        if (f == null)
        {
            f = new FacebookUserData(vid, onComplete);
            _users.Add(f);
        }
        else if (string.IsNullOrEmpty(f.Name))
        {
            f.Update(onComplete);
        }
        else if (onComplete != null)
        {
            onComplete.Invoke(f);
        }
    }

    public static IList<FacebookUserData> Users { get { return _users; } }

    public static void LoadFriendsInfo()
    {
        _friendsOffset = 0;
        FB.API("/me/friends?fields=id&limit=25&offset=0", HttpMethod.GET, OnAppFriends);
    }

    /// <summary>
    /// Linear search by Vid that returns the first match or null.
    /// </summary>
    public static FacebookUserData GetUserInfo(string vid)
    {
        for (int i = 0; i < _users.Count; i++)
        {
            if (_users[i].Vid == vid) return _users[i];
        } return null;
    }

    /// <summary>
    /// Handles one friends page and chains the next request. With total_count 60, offset 0 asks for
    /// 25 (25 &lt; 60), offset 25 asks for 50 (50 &lt; 60), and at offset 50 the test 75 &lt; 60
    /// fails, so paging stops after three pages.
    /// </summary>
    static void OnAppFriends(IGraphResult result)
    {
        Helper.Log("OnAppFriends result: " + result.RawResult);
        var data = utils.JSON.Parse(result.RawResult);
        if (data["data"] != null)
        {
            List<string> friends = new List<string>();
            var ar = data["data"].AsArray;
            for (int i = 0; i < ar.Count;i++ )
            {
                string v = ar[i].GetKey("id", string.Empty);
                if (!string.IsNullOrEmpty(v))
                {
                    FacebookUserData f = GetUserInfo(v);
                    if (f != null)
                    {
                        f.IsFriend = true;
                    }
                    else
                    {
                        // Entries created here get no callback, so nothing is notified when their
                        // name and avatar arrive.
                        f = new FacebookUserData(v, null);
                        f.IsFriend = true;
                        _users.Add(f);
                        friends.Add(v);
                    }
                }
            }
            var summ = data["summary"];
            if (summ != null && (_friendsOffset + 25) < summ.GetInt("total_count", 0))
            {
                _friendsOffset += 25;
                FB.API(string.Format("/me/friends?fields=id,first_name&limit=25&offset={0}", _friendsOffset), HttpMethod.GET, OnAppFriends);
            }
        }
    }

    public static void DoSort()
    {
        // Sorts in descending order: y minus x puts the higher score first, so 90 comes before 40.
        _users.Sort((x, y) => y.Scores - x.Scores);
    }
}
