// Stand-in for the engine's UI, events and event system (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems): plain state, no layout and no drawing.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { _listeners.Add(call); }

        public void Invoke()
        {
            foreach (var call in _listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        private float _fadeFrom = 1f, _fadeTo = 1f, _fadeStart, _fadeDuration;

        /// <summary> The alpha that CrossFadeAlpha has reached by now (the canvas renderer's, apart from color). </summary>
        public float fadeAlpha
        {
            get
            {
                if (_fadeDuration <= 0) return _fadeTo;
                return Mathf.Lerp(_fadeFrom, _fadeTo, (Time.time - _fadeStart) / _fadeDuration);
            }
        }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            _fadeFrom = fadeAlpha;
            _fadeTo = alpha;
            _fadeStart = Time.time;
            _fadeDuration = duration;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        public float preferredHeight { get { return sprite == null ? 0 : sprite.rect.height; } }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Selectable : Behaviour, IPointerDownHandler, IPointerUpHandler
    {
        private bool _pressed;
        protected bool IsPressed() { return _pressed && isActiveAndEnabled; }
        public virtual void OnPointerDown(PointerEventData eventData) { _pressed = true; }
        public virtual void OnPointerUp(PointerEventData eventData) { _pressed = false; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class GridLayoutGroup : Behaviour
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public bool horizontal;
        public Vector2 normalizedPosition;

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition.y = value; }
        }
    }
}
