using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using utils;

/// <summary> Запросы к серверу игры. </summary>
internal class Server {
    /// <summary> The server's address, from Resources/settings.json. </summary>
    public static string Url = ResStorage.GetJson("settings").GetKey("server", string.Empty);

    private static MonoBehaviour _manager;

    /// <summary> The object whose coroutines run the requests. </summary>
    public void SetManager(MonoBehaviour manager) {
        _manager = manager;
    }

    /// <summary> GETs the address and hands the parsed answer to the callback, null when the request failed. </summary>
    public static void GetRequest(string url, UnityAction<JSONNode> callback) {
        _manager.StartCoroutine(Request(url, callback));
    }

    private static IEnumerator Request(string url, UnityAction<JSONNode> callback) {
        var www = new WWW(url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
            Helper.LogError("request failed: " + www.error);
        if (callback != null)
            callback(string.IsNullOrEmpty(www.error) ? JSON.Parse(www.text) : null);
    }
}
