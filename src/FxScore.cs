/*
 * Animates one score token flying from a source transform to a target after a delay. Fly stores
 * the endpoints, moves the token to the source and hides its crystal, splash and tail; Update
 * counts the delay down, plays a sound and starts a FlyBezierItem flight. On arrival the splash
 * replaces the crystal and the callback runs. A one-second hide timer then removes the tail and
 * finally hides the object, which lets GameWnd's pool reuse it.
 */
using UnityEngine;
using UnityEngine.Events;

internal class FxScore : ExtMonoBeh {
    [SerializeField] private GameObject _crystal;
    [SerializeField] private GameObject _splash;
    [SerializeField] private GameObject _tail;

    private Transform _from;
    private Transform _to;
    private FlyBezierItem _fly;
    private UnityAction _cb;
    /// <summary>
    /// Both timers use -1 for idle and are tested against -0.5. The delay phase takes priority over
    /// the hide phase.
    /// </summary>
    private float _hideTimer = -1f;
    private float _delay = -1f;

    private void Awake() {
        _fly = gameObject.AddComponent<FlyBezierItem>();
        // The flight component is added once per object and reports arrival through this
        // subscription.
        _fly.OnAction += OnFinishFly;
    }

    private void OnFinishFly(FlyBezierItem fly) {
        _splash.SetActive(true);
        _crystal.SetActive(false);
        _hideTimer = 1f;
        _cb.Invoke();
    }

    public void Fly(Transform from, Transform to, float delay, UnityAction cb) {
        _from = from;
        _to = to;
        _delay = delay;
        _splash.SetActive(false);
        _crystal.SetActive(false);
        _tail.SetActive(false);
        transform.position = _from.position;
        _cb = cb;
    }

    private void Update() {
        if (_delay > -0.5f) {
            _delay -= Time.deltaTime;
            if (_delay < 0f) {
                ScreenManager.CurManager.PlaySound("crystal", false);
                _delay = -1f;
                _fly.Setup(_from, _to);
                _splash.SetActive(false);
                _crystal.SetActive(true);
                _tail.SetActive(true);
            }
        }
        else if (_hideTimer > -0.5f) {
            _hideTimer -= Time.deltaTime;
            // With the timer starting at 1, the tail goes off after 0.3 s and the object hides
            // after 1 s.
            if (_hideTimer < 0.7f)
                _tail.SetActive(false);
            if (_hideTimer < 0f) {
                _hideTimer = -1f;
                Visible = false;
            }
        }
    }
}
