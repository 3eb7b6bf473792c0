/*
 * One row of the menu leaderboard, bound by index to FacebookData.Users. Setup fills the name,
 * score and place, and Update keeps polling the same index. The name, score and avatar therefore
 * appear once the entry becomes active.
 */
using UnityEngine;
using UnityEngine.UI;

internal class MenuPlayerItem : ExtMonoBeh
{
    private UnityEngine.UI.Image _avatar;
    private UnityEngine.UI.Text _name;
    private UnityEngine.UI.Text _score;
    private UnityEngine.UI.Text _place;
    private UnityEngine.UI.Image _select;
    private int _idx = -1;
    private FacebookUserData _user;

    private void Awake()
    {
        _avatar = this.GetChild<UnityEngine.UI.Image>("avatar");
        _name = this.GetChild<UnityEngine.UI.Text>("txt_name");
        _score = this.GetChild<UnityEngine.UI.Text>("txt_rating");
        _place = this.GetChild<UnityEngine.UI.Text>("txt_num");
        _select = this.GetChild<UnityEngine.UI.Image>("select");
    }

    public void Setup(int idx)
    {
        // Labels are cleared first, so an index past the end of the list shows only its place.
        // Setup(2) on a list of two users shows "3" and nothing else.
        _name.text = string.Empty;
        if (_score != null)
        {
            _score.text = string.Empty;
        }
        _idx = idx;

        if (FacebookData.Users.Count > idx)
        {
            _user = FacebookData.Users[idx];
            _name.text = _user.Name;
            if (_score != null)
            {
                _score.text = _user.Scores.ToString();
            }
            Update();
        }
        else
        {
            _user = null;
        }

        if (_place != null)
        {
            _place.text = (idx + 1).ToString();
        }
    }

    private void Update()
    {
        if (_user != null)
        {
            // The entry at this index is re-read every frame, so the row follows the list after it
            // is sorted again.
            _user = FacebookData.Users[_idx];
            if (_user.IsActive)
            {
                _name.text = _user.Name;
                if (_score != null)
                {
                    _score.text = _user.Scores.ToString();
                }

                if (_user.Avatar != null)
                {
                    _avatar.sprite = _user.Avatar;
                }
            }
            else
            {
                // An inactive entry is asked to update itself, and its data shows on a later frame
                // once it is active.
                _user.Update();
            }
        }
        else if (_idx >= 0)
        {
            // A slot with no user picks one up once the list grows long enough.
            if (FacebookData.Users.Count > _idx)
            {
                _user = FacebookData.Users[_idx];
            }
        }
    }

    public void SetColor(int idx)
    {
        if (_select != null)
        {
            // Index 0 leaves the highlight off, and any higher index turns it on.
            _select.enabled = idx > 0;
        }
    }
}
