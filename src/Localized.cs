using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// перевод, текст берется из общего файла и выводиться на том или ином языке
/// </summary>
class Localized : MonoBehaviour {
	public string Key;
	/// <summary>
	/// -1 means no language has been applied yet, so the first available one always updates the
	/// text.
	/// </summary>
	public int	_curLang = -1;

	void Awake () {
		OnLangChanged ();
	}

	void Update() {
		// The language is polled each frame, and the text is fetched again only when the index
		// changes.
		if (utils.Lang.Instance != null && _curLang != (int)utils.Lang.Instance.CurLang)
			OnLangChanged ();
	}

	void OnLangChanged() {
		if (utils.Lang.Instance == null)
			return;
		_curLang = (int)utils.Lang.Instance.CurLang;

		var txt = gameObject.GetComponent<Text> ();
		if (txt != null)
			txt.text = utils.Lang.Get (Key);
	}

}
