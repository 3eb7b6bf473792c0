/*
 * Loading screen. Its board fades in while a highlight runs along a row of progress images. Once
 * DataLoader reports the data is loaded and the minimum time has passed, it shows the game, fades
 * itself out and destroys its own object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary> Экран загрузки, показываемый до готовности данных. </summary>
internal class LoadingContext : ScreenManager {
    [SerializeField]
    private GameContext _game;

    private float _pntTimer;
    private int _fullIdx = 6;
    private float _boardFade = 1.5f, _minLoadingTime = 2.5f;
    private Image[] _progress;
    private Image _board;
    private CanvasGroup _group;
    private AsyncOperation _async;
    private bool _waitDataLoader = true;


    private void Awake() {
        _board = GetChild<Image>("board");
        _progress = GetChild<GridLayoutGroup>("progress").GetComponentsInChildren<Image>();
        // The highlight starts at the last image, so the first step lights that image and then
        // wraps round to index 0.
        _fullIdx = _progress.Length - 1;
        _board.CrossFadeAlpha(0, 0, true);
        _board.CrossFadeAlpha(1, _boardFade, false);
        _group = GetComponent<CanvasGroup>();
    }


    private void Update() {
        _pntTimer -= Time.deltaTime;
        _minLoadingTime -= Time.deltaTime;
        _boardFade -= Time.deltaTime;
        // Every 0.1 seconds after the board fade, the current image becomes opaque. Going from the
        // end of the row backwards, each other image takes the next image's alpha minus 0.2,
        // floored at 0, which leaves a fading trail behind the highlight.
        if (_pntTimer < 0 && _boardFade < 0) {
            _pntTimer = 0.1f;
            var c = _progress[_fullIdx].color;
            c.a = 1;
            _progress[_fullIdx].color = c;
            for (var i = _progress.Length - 1; i >= 0; i--) {
                c = _progress[i].color;
                if (_fullIdx != i) {
                    c.a = _progress[(i + 1) % _progress.Length].color.a - 0.2f;
                    if (c.a < 0) c.a = 0;
                }
                _progress[i].color = c;
            }
            _fullIdx = (_fullIdx + 1) % _progress.Length;
        }

        // Clearing _waitDataLoader makes sure the game load coroutine starts only once.
        if (_waitDataLoader && DataLoader.IsLoaded && _minLoadingTime < 0) {
            _waitDataLoader = false;
            StartCoroutine(LoadGameAsync());

            if (AdsManager.Instance != null) AdsManager.HideBanner();
        }
    }


    private IEnumerator LoadGameAsync() {
        _game.Visible = true;
        yield return new WaitForSeconds(0.5f);

        var tm = 1f;
        while (tm > 0) {
            _group.alpha = tm;
            // Alpha falls from 1 by 0.7 per second, so the fade lasts about 1.43 seconds after the
            // half-second wait.
            tm -= Time.deltaTime * 0.7f;
            yield return null;
        }

        DestroyImmediate(gameObject);
    }
}
