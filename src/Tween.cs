/*
 * Timed changes that TimersManager runs after DoAlive: on the first update OnBegin runs, each
 * update passes the clamped progress to OnProgress, and at 1 OnFinish runs and the tween is
 * dropped. Subclasses call back, or blend a Graphic's color or a CanvasGroup's alpha.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary> Изменение во времени; работает после DoAlive(). </summary>
internal abstract class Tween : IHaveUpdate {
    private readonly float _time;
    private float _elapsed;
    private bool _begun;

    protected Tween(float time) {
        _time = time;
    }

    public Tween DoAlive() {
        TimersManager.Add(this);
        return this;
    }

    public bool DoUpdate(float dt) {
        if (!_begun) {
            _begun = true;
            OnBegin();
        }
        _elapsed += dt;
        // Progress is elapsed time over duration, clamped: a 0.5 s tween with 0.2 s frames gets
        // 0.4, then 0.8, then 1 on the third frame, which also finishes it; a zero or negative
        // time finishes on the first update.
        var t = _time > 0 ? Mathf.Clamp01(_elapsed / _time) : 1f;
        OnProgress(t);
        if (t < 1f)
            return true;
        OnFinish();
        return false;
    }

    protected virtual void OnBegin() {
    }

    protected virtual void OnProgress(float t) {
    }

    protected virtual void OnFinish() {
    }
}

/// <summary> Вызывает callback через время. </summary>
internal class TweenWait : Tween {
    private readonly UnityAction<TweenWait> _callback;

    public TweenWait(float time, UnityAction<TweenWait> callback) : base(time) {
        _callback = callback;
    }

    protected override void OnFinish() {
        _callback(this);
    }
}

/// <summary> Плавная смена цвета. </summary>
internal class TweenColor : Tween {
    private readonly Graphic _target;
    private readonly Color _to;
    private Color _from;

    public TweenColor(float time, Graphic target, Color to) : base(time) {
        _target = target;
        _to = to;
    }

    /// <summary>
    /// The start color is read on the first update rather than at construction, so the blend starts
    /// from whatever color the target has at that moment.
    /// </summary>
    protected override void OnBegin() {
        _from = _target.color;
    }

    protected override void OnProgress(float t) {
        _target.color = Color.Lerp(_from, _to, t);
    }
}

/// <summary> Плавная смена прозрачности группы. </summary>
internal class TweenFade : Tween {
    private readonly CanvasGroup _target;
    private readonly float _to;
    private float _from;

    public TweenFade(float time, CanvasGroup target, float to) : base(time) {
        _target = target;
        _to = to;
    }

    protected override void OnBegin() {
        _from = _target.alpha;
    }

    protected override void OnProgress(float t) {
        _target.alpha = Mathf.Lerp(_from, _to, t);
    }
}
