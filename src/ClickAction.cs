using UnityEngine;

internal partial class GuiScreen {
/// <summary> Класс для привязки действий при нажатии кнопок. Повешен на все кнопки каждого окна, по его параметрам вызывается нужный функционал. </summary>
internal class ClickAction : MonoBehaviour {
    /// <summary>
    /// These are plain data fields read by the screens' click handling; this class has no behaviour
    /// of its own.
    /// </summary>
    public string Action;
    public string Node;
    public string Sound;
}
}
