/*
 * Loads assets from Resources by path: JSON text is read and parsed again on every call, while
 * sounds and sprites are cached per path in two dictionaries, so each path is loaded at most once.
 */
using System.Collections.Generic;
using UnityEngine;
using utils;

/// <summary> Ресурсы из Resources: json, звуки и спрайты, загруженные один раз. </summary>
internal static class ResStorage {
    private static readonly Dictionary<string, AudioClip> _sounds = new Dictionary<string, AudioClip>();
    private static readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

    public static JSONNode GetJson(string path) {
        var asset = Resources.Load<TextAsset>(path);
        return asset != null ? JSON.Parse(asset.text) : null;
    }

    public static AudioClip GetSound(string path) {
        AudioClip clip;
        if (!_sounds.TryGetValue(path, out clip))
            _sounds[path] = clip = Resources.Load<AudioClip>(path);
        return clip;
    }

    public static Sprite GetSprite(string path) {
        Sprite sprite;
        if (!_sprites.TryGetValue(path, out sprite))
            _sprites[path] = sprite = Resources.Load<Sprite>(path);
        return sprite;
    }
}
