/*
 * Holds the serializable settings for one step of a sprite animation; Duration defaults to 0.5.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary> Данные спрайт анимации. </summary>
[System.Serializable]
internal class AnimData {
    public AnimationClip Clip;
    public float Delay;
    public Sprite Sprite;
    public bool Hide;
    public float Duration = 0.5f;
}
