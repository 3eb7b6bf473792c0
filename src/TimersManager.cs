/*
 * Advances every registered IHaveUpdate by Time.deltaTime each frame and drops any whose DoUpdate
 * returns false; the object that hosts it is created on the first Add.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary> Обновляет твины и таймеры каждый кадр. </summary>
internal class TimersManager : MonoBehaviour {
    private static TimersManager _instance;
    private readonly List<IHaveUpdate> _items = new List<IHaveUpdate>();

    /// <summary> Created on first use, as AdsManager.Instance is. </summary>
    private static TimersManager Instance {
        get {
            if (_instance == null) {
                var o = new GameObject("TimersManager");
                DontDestroyOnLoad(o);
                _instance = o.AddComponent<TimersManager>();
            }
            return _instance;
        }
    }

    public static void Add(IHaveUpdate item) {
        Instance._items.Add(item);
    }

    public static void Remove(IHaveUpdate item) {
        if (_instance != null && item != null)
            _instance._items.Remove(item);
    }

    private void Update() {
        // It walks a copy so that updates may add or remove items: removed ones are skipped by the
        // Contains check, and added ones start on the next frame.
        foreach (var item in _items.ToArray()) {
            if (_items.Contains(item) && !item.DoUpdate(Time.deltaTime))
                _items.Remove(item);
        }
    }
}
