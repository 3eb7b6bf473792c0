/*
 * Every frame, in edit mode as well, sets this RectTransform's size to the linked text's size plus
 * a margin, never going below a minimum size.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary> Меняет размер спрайта(якоря) cсчитывая размер текст в объекте + поля. </summary>
[ExecuteInEditMode]
internal class BkgResizer : ExtMonoBeh {
    [SerializeField]
    private RectTransform _text;
    [SerializeField]
    private Vector2 _margin;
    [SerializeField]
    private Vector2 _minSize;

    private RectTransform _self;


    private void Awake() {
        _self = GetComponent<RectTransform>();
    }


    private void Update() {
        if (_text != null) {
            // For example, a 100x20 text with a 20x10 margin and a 150x40 minimum gives 150x40:
            // the width of 120 rises to 150 and the height of 30 rises to 40.
            var size = _text.sizeDelta + _margin;
            size.x = Mathf.Max(_minSize.x, size.x);
            size.y = Mathf.Max(_minSize.y, size.y);
            _self.sizeDelta = size;
        }
    }
}
