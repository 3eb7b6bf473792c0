/*
 * Holds three hit animations found as children "hit0" to "hit2". It plays one picked at random per
 * hit and hides all of them when that playback ends.
 */
using UnityEngine;

internal class FinalLineFx : ExtMonoBeh {
    private readonly AnimSprite[] _hitFx = new AnimSprite[3];

    private void Awake() {
        for (int i = 0; i < _hitFx.Length; i++) {
            _hitFx[i] = GetChild<AnimSprite>("hit" + i);
            _hitFx[i].Visible = false;
        }
    }

    public void PlayRandomHitFx() {
        // While any hit is still showing, a new request is dropped, so overlapping hits on this
        // line play only one animation.
        for (int i = 0; i < _hitFx.Length; i++)
            if (_hitFx[i].Visible)
                return;

        _hitFx[Random.Range(0, _hitFx.Length)].PlayOnce(OnFinishRandomHit);
    }

    private void OnFinishRandomHit() {
        for (int i = 0; i < _hitFx.Length; i++)
            _hitFx[i].Visible = false;
    }
}
