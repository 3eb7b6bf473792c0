using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A screen (or a node inside one) shown by the ScreenManager. A top-level screen joins every button
/// beneath it when it wakes and carries out their ClickActions.
/// </summary>
internal partial class GuiScreen : ExtMonoBeh {
    private const float DefaultDelay = 0.1f;

    /// <summary> An overlay: the screen below it stays shown. </summary>
    public bool IsOver;

    public string ShowTag { get; private set; }

    protected ScreenManager Manager {
        get { return ScreenManager.CurManager; }
    }

    private void Awake() {
        OnStart();
    }

    protected virtual void OnStart() {
        // A screen inside another leaves its buttons to the screen above it.
        for (var p = transform.parent; p != null; p = p.parent)
            if (p.GetComponent<GuiScreen>() != null)
                return;

        foreach (var btn in GetComponentsInChildren<Button>(true)) {
            var button = btn;
            button.onClick.AddListener(() => {
                var action = button.GetComponent<ClickAction>();
                if (action != null && !string.IsNullOrEmpty(action.Sound))
                    Manager.PlaySound(action.Sound);
                OnBtnClick(button.name, action);
            });
        }
    }

    protected virtual void OnShow() {
    }

    public virtual void OnHide() {
        Visible = false;
    }

    public void Show(bool back) {
        Visible = true;
        OnShow();
    }

    public void SetShowParams(string mode, int action) {
        ShowTag = mode;
    }

    protected virtual void OnBtnClick(string btn, ClickAction action) {
        if (action == null || string.IsNullOrEmpty(action.Action))
            return;

        if (action.Action == "switch") {
            DelayedSwitch(action.Node);
        } else if (action.Action == "show") {
            // The node's name is the first word; the rest is its show tag.
            var words = action.Node.Split(new[] {' '}, 2);
            var node = GetNode(words[0]).GetComponent<GuiScreen>();
            node.SetShowParams(words.Length > 1 ? words[1] : string.Empty, 0);
            node.Show(false);
        } else if (action.Action == "hide") {
            GetNode(action.Node).GetComponent<GuiScreen>().DelayedHideNode();
        }
    }

    /// <summary> A descendant object by name, inactive ones included. </summary>
    public GameObject GetNode(string nodeName) {
        foreach (var t in GetComponentsInChildren<Transform>(true))
            if (t.name == nodeName)
                return t.gameObject;
        return null;
    }

    public void DelayedSwitch(string args, float delay = DefaultDelay) {
        new TweenWait(delay, x => Manager.SwitchScreen(args)).DoAlive();
    }

    public void DelayedMoveBack() {
        new TweenWait(DefaultDelay, x => Manager.MoveScreenBack()).DoAlive();
    }

    public void DelayedHideNode() {
        new TweenWait(DefaultDelay, x => OnHide()).DoAlive();
    }
}
