using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary> Проигрывает AnimData один раз и сообщает о конце. </summary>
internal class AnimSprite : ExtMonoBeh {
    [SerializeField]
    private AnimData _data = new AnimData();

    private UnityAction _onFinish;
    private float _time = -1f;

    /// <summary> A second frame that the owner toggles (GameCell's blink). </summary>
    public AnimSprite Link { get; set; }

    /// <summary> Shows the object and plays at once; calls back after the delay plus the duration. </summary>
    public void PlayOnce(UnityAction onFinish) {
        _onFinish = onFinish;
        _time = 0f;
        Visible = true;
        var img = GetComponent<Image>();
        if (img != null && _data.Sprite != null)
            img.sprite = _data.Sprite;
        var anim = GetComponent<Animation>();
        if (anim != null && _data.Clip != null)
            anim.Play(_data.Clip.name);
    }

    public void Stop() {
        _time = -1f;
        _onFinish = null;
    }

    private void Update() {
        if (_time < 0f)
            return;
        _time += Time.deltaTime;
        if (_time < _data.Delay + _data.Duration)
            return;

        _time = -1f;
        if (_data.Hide)
            Visible = false;
        var onFinish = _onFinish;
        _onFinish = null;
        if (onFinish != null)
            onFinish();
    }
}
