/*
 * Drives one unit tile on the board: a count label, an idle sprite with a blink frame, hit, death
 * and impact animations, and a flag image shown once the count reaches zero. GameField sets the
 * count through Spawn, Setup or ChangeCount, starts strikes with DoHit and queues vertical moves
 * with MoveTo. Update then runs the blink timer, the delayed hit, the movement and the flag timers
 * every frame. When a hit animation ends, OnHitFinish either plays the death animation and hides
 * the cell, or applies the surviving count and the stored move. InitIdle must run before Update or
 * UpdateView, because both read _idle.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Lang = utils.Lang;

internal class GameCell : ExtMonoBeh
{
    /// <summary>
    /// Three alternative impact effects found as children hit0 to hit2; PlayRandomHitFx picks one
    /// of them at random.
    /// </summary>
    private readonly AnimSprite[] _hitFx = new AnimSprite[3];
    private UnityEngine.UI.Image _cell;
    private UnityEngine.UI.Text _count;
    private UnityEngine.UI.Image _flag;
    private UnityEngine.UI.Text _plusOne;
    private AnimSprite _idle;
    private AnimSprite _hit;
    private AnimSprite _death;
    private Animation _anims;
    private Transform _self;
    /// <summary>
    /// Units in the cell. Zero means the cell shows only its flag.
    /// </summary>
    private int _curCount;
    /// <summary>
    /// Count and vertical offset to apply when the running hit animation ends. A count of zero or
    /// below makes OnHitFinish play the death animation instead.
    /// </summary>
    private int _afterHitCount;
    private float _afterHitDist;
    /// <summary>
    /// Vertical distance still to travel. Update consumes it at _speed per second, and a positive
    /// value moves the cell up.
    /// </summary>
    private float _dist;
    private float _speed;
    /// <summary>
    /// Seconds to hold still after surviving a hit before movement resumes.
    /// </summary>
    private float _wait;
    /// <summary>
    /// -1 marks an idle timer. Update treats any value above -0.5 as running, and the same
    /// convention holds for _hideTimer and _plusOneTimer.
    /// </summary>
    private float _waitHit = -1;
    private float _hideTimer = -1;
    private float _plusOneTimer = -1;
    /// <summary>
    /// Total units spawned into the cell since it was last empty. GameField passes this value to
    /// OnKill when the pack dies.
    /// </summary>
    private int _pack;
    private float _blinkEyeTimer;

    private void Awake()
    {
        _self = transform;
        _cell = GetComponent<UnityEngine.UI.Image>();
        _count = this.GetChild<UnityEngine.UI.Text>("txt_count");
        _flag = this.GetChild<UnityEngine.UI.Image>("flag");
        _plusOne = this.GetChild<UnityEngine.UI.Text>("txt_flag");
        _hit = this.GetChild<AnimSprite>("hit");
        _death = this.GetChild<AnimSprite>("death");
        _anims = GetComponent<Animation>();

        for (int i = 0; i < _hitFx.Length; i++)
        {
            _hitFx[i] = this.GetChild<AnimSprite>("hit" + i);
        }

        // Moves two image heights per second, so one move of that height takes half a second.
        _speed = 2 * _cell.preferredHeight;
    }

    public override bool Visible
    {
        get { return base.Visible; }
        set
        {
            base.Visible = value;

            // Hiding clears the pack so a pooled cell reused by GameField.GetWarior starts from
            // zero.
            if (!value)
            {
                _pack = 0;
            }
        }
    }

    /// <summary>
    /// Links blink frame idle1 to idle0, hides it, and schedules the first blink 2 to 4 seconds
    /// out, since the int Random.Range excludes 5.
    /// </summary>
    public void InitIdle()
    {
        var idle0 = this.GetChild<AnimSprite>("idle0");
        var idle1 = this.GetChild<AnimSprite>("idle1");
        _idle = idle0;
        _idle.Link = idle1;
        idle1.Visible = false;
        _blinkEyeTimer = UnityEngine.Random.Range(2, 5);
    }

    /// <summary>
    /// An empty cell starts a new pack and plays its appear animation. A live cell adds to its
    /// pack, and the shown count becomes the pack total. For example, a pack of 3 receiving
    /// Spawn(2) shows 5.
    /// </summary>
    public void Spawn(int count)
    {
        if (_curCount <= 0)
        {
            _pack = count;
            _anims.Play();
        }
        else
        {
            _pack += count;
        }

        Setup(_pack);
        // Moving the cell to last sibling draws it above the other cells.
        _self.SetAsLastSibling();
    }

    public void Setup(int count)
    {
        // Cancels a pending Hide, and hides the flag and the +1 label before UpdateView redraws
        // them.
        _hideTimer = -1;
        _flag.enabled = false;

        if (_plusOne != null)
        {
            _plusOne.gameObject.SetActive(false);
        }

        _curCount = count;
        UpdateView();
    }

    /// <summary>
    /// Changes only the number and its label. Sprites, flag and any running hit animation are left
    /// as they are.
    /// </summary>
    public void ChangeCount(int count)
    {
        _curCount = count;
        _count.text = _curCount > 0 ? _curCount.ToString() : string.Empty;
    }

    private void UpdateView()
    {
        _count.text = _curCount > 0 ? _curCount.ToString() : string.Empty;
        // A count of zero shows an empty label and turns off the cell image, leaving only the
        // flag.
        _cell.enabled = _curCount != 0;

        bool flag = _curCount == 0;
        if (flag && !_flag.enabled)
        {
            _flag.enabled = true;

            // The first call sets alpha to zero at once, and the second fades it to full over one
            // second. The flag then moves to first sibling so live units draw over it.
            _flag.CrossFadeAlpha(0, 0, true);
            _flag.CrossFadeAlpha(1, 1, false);
            _self.SetAsFirstSibling();
        }

        if (!flag && _flag.enabled)
        {
            _flag.enabled = false;

            if (_plusOne != null)
            {
                _plusOne.gameObject.SetActive(false);
            }
        }

        // Only a live cell shows its idle sprite, and every hit, death and impact sprite is
        // cleared.
        _idle.Visible = _curCount > 0;
        _hit.Visible = false;
        _death.Visible = false;
        for (int i = 0; i < _hitFx.Length; i++)
        {
            _hitFx[i].Visible = false;
        }
    }

    public void DoHit(int count, float dist, float delay)
    {
        _afterHitCount = count;
        _afterHitDist = dist;
        // A non-zero delay only stores the arguments. Update calls back with zero delay once the
        // delay has elapsed.
        if (!delay.IsEqual(0))
        {
            _waitHit = delay;
            return;
        }
        else
        {
            _waitHit = -1;
        }


        _idle.Visible = false;
        // The impact effect plays only when the count changes. DoHit(-1, …) on a cell of 4 plays
        // it, but an edge strike that passes the current count does not.
        if (count != _curCount)
        {
            PlayRandomHitFx();
        }

        _hit.PlayOnce(OnHitFinish);
    }

    public void MoveTo(float dist)
    {
        // Distances add up, so moves queued in the same tick combine before Update works them off.
        _dist += dist;
    }

    public void StopMove()
    {
        _dist = 0;
    }

    public void PlayRandomHitFx()
    {
        // Only one impact effect runs at a time. If any effect is still visible, the call does
        // nothing.
        for (int i = 0; i < _hitFx.Length; i++)
        {
            if (_hitFx[i].Visible)
            {
                return;
            }
        }
        _hitFx[UnityEngine.Random.Range(0, _hitFx.Length)].PlayOnce(OnFinishRandomHit);
    }

    private void OnFinishRandomHit()
    {
        for (int i = 0; i < _hitFx.Length; i++)
        {
            _hitFx[i].Visible = false;
        }
    }

    private void OnHitFinish()
    {
        _hit.Visible = false;
        // A count of zero or below plays the death animation and sound. Otherwise the survivors
        // are applied, the stored offset is queued, and movement waits 0.6 seconds.
        if (_afterHitCount <= 0)
        {
            _death.PlayOnce(OnDeathFinish);
            ScreenManager.CurManager.PlaySound("death");
        }
        else
        {
            Setup(_afterHitCount);
            _afterHitCount = 0;
            MoveTo(_afterHitDist);
            _wait = 0.6f;
        }
    }

    public int AfterHitCount
    {
        get { return _afterHitCount; }
    }

    private void OnDeathFinish()
    {
        _death.Visible = false;
        // Zeroing the count before hiding lets the next Spawn treat the cell as empty.
        _curCount = 0;
        Visible = false;
    }

    public int Count
    {
        get { return _curCount; }
    }

    public int Pack
    {
        get { return _pack; }
    }

    /// <summary>
    /// Board index row * width + column as set by GameField. A negative value means the cell has
    /// left the board.
    /// </summary>
    public int CellPos { get; set; }

    public Vector3 Pos
    {
        get { return _self.localPosition; }
        set
        {
            _self.localPosition = value;
        }
    }

    /// <summary>
    /// Set by GameField when a player cell has already advanced during the enemy pass, so the
    /// player pass skips it once.
    /// </summary>
    public bool IsMoved { get; set; }

    /// <summary>
    /// Incremented by GameField on each win that advances the cell, and reset to 0 when GetWarior
    /// reuses the cell.
    /// </summary>
    public int Stars { get; set; }

    private void Update()
    {
        _blinkEyeTimer -= Time.deltaTime;

        // When the timer expires, the blink frame toggles. A hidden frame is shown for 0.2 s, and
        // once it is hidden again the next blink comes 1 or 2 s later. The timer resets even while
        // the idle sprite is hidden.
        if (_blinkEyeTimer < 0)
        {
            if (!_idle.Link.Visible)
            {
                _blinkEyeTimer = 0.2f;
            }
            else
            {
                _blinkEyeTimer = UnityEngine.Random.Range(1, 3);
            }

            if (_idle.Visible)
            {
                _idle.Link.Visible = !_idle.Link.Visible;
            }
        }


        // While a delayed hit is pending, movement and the flag timers are suspended until the hit
        // fires.
        if (_waitHit > -0.5f)
        {
            _waitHit -= Time.deltaTime;
            if (_waitHit < 0)
            {
                DoHit(_afterHitCount, _afterHitDist, 0);
            }
            return;
        }

        if (_wait > 0)
        {
            _wait -= Time.deltaTime;
            return;
        }
        else if (!_dist.IsEqual(0))
        {
            // Each step is _speed * deltaTime in the direction of _dist, and the last step is
            // clamped so the cell lands exactly. With _speed 188 at 60 fps, a 94 move takes about
            // 30 frames of 3.1.
            float dist = Mathf.Sign(_dist) * _speed * Time.deltaTime;
            if (Mathf.Abs(dist) > Mathf.Abs(_dist))
            {
                dist = _dist;
                _dist = 0;
                // A cell whose CellPos was set negative hides once its final move ends.
                if (CellPos < 0)
                {
                    Visible = false;
                }
            }
            else
            {
                _dist -= dist;
            }
            var pos = Pos;
            pos.y += dist;
            Pos = pos;
        }

        if (_plusOneTimer > -.5f)
        {
            // Runs at 1.5× speed, so the +1 label stays visible for 2.7 / 1.5 = 1.8 seconds.
            _plusOneTimer -= Time.deltaTime * 1.5f;
            if (_plusOneTimer < 0)
            {
                _plusOneTimer = -1;
                _plusOne.gameObject.SetActive(false);
            }
        }

        if (_hideTimer > -0.5f)
        {
            _hideTimer -= Time.deltaTime;
            // After the two-second fade the whole cell is hidden.
            if (_hideTimer < 0)
            {
                _hideTimer = -1;
                _flag.enabled = false;
                Visible = false;
            }
        }
    }

    public void ShowPlusOne()
    {
        if (_plusOne == null)
        {
            return;
        }
        _plusOneTimer = 2.7f;
        _plusOne.gameObject.SetActive(true);
    }

    public void Hide()
    {
        // Fades the flag from full to zero alpha over one second. Setup cancels the pending hide.
        _flag.CrossFadeAlpha(1, 1, true);
        _flag.CrossFadeAlpha(0, 1, false);
        _hideTimer = 2;
    }
}
