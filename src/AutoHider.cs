/*
 * Makes the object visible for a delay set in the inspector and then hides it again; Awake starts
 * it hidden.
 */
using UnityEngine;

/// <summary> Класс, отключающий объект через время (выбранное в редакторе). </summary>
internal class AutoHider : ExtMonoBeh {
    [SerializeField]
    private float _delay;
    private IHaveUpdate _tween;
    private Transform _self;


    private void Awake() {
        _self = transform;
        Visible = false;
    }


    public void Activate() {
        if (_self == null) {
            Visible = true;
        }

        Visible = true;
        // Removing the previous tween restarts the countdown, so repeated Activate calls keep the
        // object visible for a full delay after the last call.
        TimersManager.Remove(_tween);
        _tween = new TweenWait(_delay, x => { Visible = false; }).DoAlive();
    }


    public Vector3 LocalPos {
        get { return _self.localPosition; }
        set { _self.localPosition = value; }
    }
}
