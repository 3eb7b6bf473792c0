/*
 * Holds the local player's saved profile and serialises it under the name player through the
 * IWantSave Load and Save hooks. Load reads each field with a default, picks a supported language
 * and applies it, then checks a stored MD5 key over the best score and boost total, zeroing both
 * on a mismatch. Save writes the same fields and key, and sends the best score to the server when
 * it has grown since the last send.
 */
using UnityEngine;
using utils;

class Player : IWantSave
{
    public int BestScore;

    public string Vid;

    public string Name;


    public int[] Boosts = new int[5];

    public bool Sound;

    public bool Music;

    public SystemLanguage Lang;

    public bool OffAdv;

    /// <summary>
    /// Highest score already sent to the server; it starts at 0, so the first Save with a Vid and a
    /// positive score sends it.
    /// </summary>
    private int _syncedScores;

    public Player()
    {
        WanterName = "player";
    }

    public override void Load(JSONNode data)
    {
        BestScore = data.GetInt("scores", 0);
        Vid = data.GetKey("vid", string.Empty);
        Name = data.GetKey("name", string.Empty);
        Sound = data.GetBool("sound", true);
        Music = data.GetBool("music", true);
        OffAdv = data.GetBool("offadv", false);
        Boosts = data.GetIntArray("boosts", 0, Boosts.Length);
        SystemLanguage sl = Application.systemLanguage;
        // Both Chinese variants map to Chinese so they match the supported list below.
        if (sl == SystemLanguage.ChineseSimplified || sl == SystemLanguage.ChineseTraditional) sl = SystemLanguage.Chinese;
        Lang = data.GetEnum("lang", sl);
        // Any language outside the seven listed ones, including a saved value, falls back to
        // English.
        if ((Lang != SystemLanguage.French) && (Lang != SystemLanguage.Japanese) && (Lang != SystemLanguage.Russian)
            && (Lang != SystemLanguage.English) && (Lang != SystemLanguage.Chinese) && (Lang != SystemLanguage.Italian) && (Lang != SystemLanguage.German)) Lang = SystemLanguage.English;
        utils.Lang.Instance.SetLang(Lang);

        int boost = 0;
        for (int i = 0; i < Boosts.Length; i++) boost += Boosts[i];
        string s_key = data.GetKey("skey", string.Empty);
        // The key hashes fixed text joined with the score and the boost sum, so editing either
        // value in the save, or a missing key, breaks the match. For example, score 120 with
        // boosts 1,0,2,0,0 hashes the text with 120 and 3.
        if (Helper.Md5Sum("fudog" + BestScore + "bouncer" + boost) != s_key)
        {
            Helper.LogError("invalid skey");
            BestScore = 0;
            for (var i = 0; i < Boosts.Length; i++) Boosts[i] = 0;
        }

        if (!string.IsNullOrEmpty(Vid))
        {
            GameAnalyticsSDK.GameAnalytics.SetFacebookId(Vid);
        }
    }


    public override void Save(JSONNode data)
    {
        data.Add("scores", BestScore);
        data.Add("vid", Vid);
        data.Add("name", Name);
        data.Add("sound", Sound);
        data.Add("music", Music);
        data.Add("lang", Lang.ToString());
        data.Add("offadv", OffAdv);
        data.Add("boosts", Boosts);
        int boost = 0;
        for (int i = 0; i < Boosts.Length; i++) boost += Boosts[i];
        string s_key = Helper.Md5Sum("fudog" + BestScore + "bouncer" + boost);
        data.Add("skey", s_key);
        // A request is sent only when the score rose since the last send, so repeated saves don't
        // repeat it.
        if (!string.IsNullOrEmpty(Vid) && _syncedScores < BestScore)
        {
            _syncedScores = BestScore;
            Server.GetRequest(Server.Url + "sparta?w=save&vid=" + Vid + "&s=" + BestScore + "&b=" + boost + "&token=" + s_key + "&n=" + System.Uri.EscapeDataString(Name), null);
        }
    }

    public void SetName(string n)
    {
        if (Name != n)
        {
            Name = n;           
            // Setting the mark one below BestScore makes the following Save resend the score with
            // the new name, provided Vid is set.
            _syncedScores = BestScore - 1;
            Saver.DoSave();
        }
    }

}
