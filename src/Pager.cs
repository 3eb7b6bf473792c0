/*
 * Draws page-indicator spots for a ScrollRect. Each frame, Update estimates the page count from
 * content size over viewport size, calls Setup to build spots when the count differs, and calls
 * Highlight to enlarge the current page's spot, which fires OnChangeCurrent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

class Pager : ExtMonoBeh {
	private GameObject _sample;
	public ScrollRect Scroller;

	private readonly List<Image> _spots = new List<Image>();
	private float                _pageSize = -1;
	private int                  _highlight = -1;

	void Awake(){
		if (_sample != null)
			return;

		// Needs a child Image named "spot" as the template, which is kept hidden.
		_sample = GetChild<Image> ("spot").gameObject;
		_sample.SetActive (false);
	}

	void Setup(int count) {
		
		_sample.SetActive (true);
		// Spots are only added, never destroyed; those past count are deactivated.
		for (int total = Math.Max(_spots.Count, count), n = 0; n < total; n++) {
			if(n >= _spots.Count) {
				var copy = Helper.Clone<Image> (_sample, null);
				_spots.Add (copy); 
			
			}
			_spots [n].gameObject.SetActive (n < count);
		}
		_sample.SetActive (false);
	}

	public void Highlight(int idx) {
		if (_highlight == idx)
			return;
		
		// Clamps idx into range; with no spots, idx becomes -1 and then 0.
		if (idx > (_spots.Count - 1))
			idx = ( _spots.Count - 1);
		
		if (idx < 0)
			idx = 0;
		
		_highlight = idx;

		for (int i = 0, n = _spots.Count; i < n; i++)
			_spots [i].transform.localScale = Vector3.one * ((i == idx) ? 1f : 0.6f);

		if (OnChangeCurrent != null)
			OnChangeCurrent ();

	}
	public int Current { get { return _highlight; } }
	public Action OnChangeCurrent;

    void Update()        
    {
		if (Scroller != null) {
            // анимация шариков по горизонт и вертик скроллирования
			if (Scroller.horizontal) {
				// The viewport size is read once and cached.
				if (_pageSize < 0) {
					var rect = Scroller.GetComponent<RectTransform> ().rect;
					_pageSize = rect.width;
				}
				// Adding 0.9 rounds partial pages up: content 2150 over a 1000 page gives 3.
				var pages = (int)(0.9f + Scroller.content.sizeDelta.x / _pageSize);
				if (pages != _spots.Count)
					Setup (pages);

				// move pager
				float scrollOne = _pageSize / Scroller.content.sizeDelta.x;
				Highlight ((int)(Scroller.normalizedPosition.x / scrollOne));

			} else {
				if (_pageSize < 0) {
					var rect = Scroller.GetComponent<RectTransform> ().rect;
					_pageSize = rect.height;
				}
                
				var pages = (int)(0.9f + Scroller.content.sizeDelta.y / _pageSize);
				if (pages != _spots.Count)
					Setup (pages);

				// move pager
				float scrollOne = _pageSize / Scroller.content.sizeDelta.y;
				// Vertical normalized position is 1 at the top, so it is inverted to count pages
				// from the top.
				Highlight ((int)((1 - Scroller.normalizedPosition.y) / scrollOne));
			}


		}
	}
}
