using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// кнопка которая детектит когда мы ее удерживаем
/// </summary>
class TouchCatcher : Button {
	/// <summary>
	/// True while the pointer holds the button down; polled, not event driven.
	/// </summary>
	public bool IsDown() {
		return IsPressed ();
	}
}
