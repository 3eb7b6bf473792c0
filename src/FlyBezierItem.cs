using UnityEngine;
using UnityEngine.Events;

/// <summary> Полет объекта по кривой Безье от одной точки к другой. </summary>
internal class FlyBezierItem : MonoBehaviour {
    private const float FlyTime = 0.7f;

    private readonly BezierCurve _curve = new BezierCurve();
    private float _time = -1f;

    /// <summary> Raised when the object arrives. </summary>
    public event UnityAction<FlyBezierItem> OnAction;

    public void Setup(Transform from, Transform to) {
        _curve.Init(from.position, to.position);
        transform.position = from.position;
        _time = 0f;
    }

    private void Update() {
        if (_time < 0f)
            return;
        _time += Time.deltaTime / FlyTime;
        if (_time < 1f) {
            transform.position = _curve.GetPointAtTime(_time);
            return;
        }

        _time = -1f;
        transform.position = _curve.GetPointAtTime(1f);
        if (OnAction != null)
            OnAction(this);
    }
}
