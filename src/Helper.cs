using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

/// <summary> Общие функции: копии объектов, пулы, разбор чисел, лог. </summary>
internal static class Helper {
    /// <summary> A copy of the object beside it, under the same parent. </summary>
    public static GameObject Clone(GameObject sample) {
        return Clone(sample, null);
    }

    /// <summary> A copy of the object under the parent; a null parent puts it beside the original. </summary>
    public static GameObject Clone(GameObject sample, Transform parent) {
        return Object.Instantiate(sample, parent != null ? parent : sample.transform.parent);
    }

    public static T Clone<T>(GameObject sample, Transform parent) where T : Component {
        return Clone(sample, parent).GetComponent<T>();
    }

    public static void Log(string message) {
        Debug.Log(message);
    }

    public static void LogError(string message) {
        Debug.LogError(message);
    }

    /// <summary> The number that the string's digits spell, 0 when there are none: "org.x.item3" gives 3, "+4" gives 4. </summary>
    public static int Parse(this string s) {
        var result = 0;
        if (s == null)
            return result;
        foreach (var c in s)
            if (c >= '0' && c <= '9')
                result = result * 10 + (c - '0');
        return result;
    }

    public static bool IsEqual(this float a, float b) {
        return Mathf.Abs(a - b) < 0.0001f;
    }

    public static string RemoveAll(string s, char c) {
        return s.Replace(c.ToString(), string.Empty);
    }

    public static string Md5Sum(string s) {
        var hash = MD5.HashData(Encoding.UTF8.GetBytes(s));
        var sb = new StringBuilder();
        foreach (var b in hash)
            sb.Append(b.ToString("x2"));
        return sb.ToString();
    }

    public static void ResizePool<T>(List<T> pool, T sample, int count, UnityAction<T> onCreate = null) where T : ExtMonoBeh {
        ResizePoolComponents(pool, sample, count, onCreate);
    }

    /// <summary>
    /// Grows the pool with copies of the sample beside it, shows the first count items and hides the
    /// rest; the sample stays hidden. onCreate runs once for each new copy.
    /// </summary>
    public static void ResizePoolComponents<T>(List<T> pool, T sample, int count, UnityAction<T> onCreate = null) where T : Component {
        while (pool.Count < count) {
            var item = Clone<T>(sample.gameObject, null);
            pool.Add(item);
            if (onCreate != null)
                onCreate(item);
        }
        for (var i = 0; i < pool.Count; i++)
            pool[i].gameObject.SetActive(i < count);
        sample.gameObject.SetActive(false);
    }
}
