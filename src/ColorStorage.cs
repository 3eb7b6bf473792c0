using UnityEngine;
using UnityEngine.UI;


// коллекция цветов для какого либо объекта, легко менять при наследовании в префабе.
// выбор цвета рандомно или по индексу из скрипта

class ColorStorage : ExtMonoBeh {
	[SerializeField] private Color[] _colors;
	private Graphic _img;

	void Awake()
	{
		_img = GetComponent<Graphic>();
		// Picks a random swatch on start; an empty array leaves the Graphic's own color.
		if (_img != null && _colors.Length > 0)
			_img.color = _colors [Random.Range (0, _colors.Length)];
	}

	public Color GetColor(int idx) {
		return _colors [idx];
	}

	public void SetColorForce(int idx) {
		if (_colors.Length == 0)
			return;
		// Only indexes past the end fall back to the first color.
		if (idx >= _colors.Length)
			idx = 0;
		
		if (_img != null)
			_img.color = _colors [idx];
	}

	public void SetColorBlend(int idx, float speed = 1.5f) {
		if (_colors.Length == 0)
			return;
		if (idx >= _colors.Length)
			idx = 0;
		if (_img != null)
			new TweenColor (speed, _img, _colors [idx]).DoAlive ();
	}

}
