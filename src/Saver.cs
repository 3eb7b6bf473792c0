using System.Collections.Generic;
using System.IO;
using UnityEngine;
using utils;

/// <summary> Сохранение данных: один JSON файл, по ключу на каждого IWantSave. </summary>
internal class Saver {
    private static Saver _current;
    private readonly List<IWantSave> _wanters = new List<IWantSave>();
    private readonly JSONNode _data;

    /// <summary> Reads the save file, or starts empty; the file is plain JSON whatever encrypted says. </summary>
    public Saver(bool encrypted) {
        _current = this;
        _data = File.Exists(FilePath) ? JSON.Parse(File.ReadAllText(FilePath)) : null;
        if (_data == null)
            _data = JSON.Parse("{}");
    }

    private static string FilePath {
        get { return Path.Combine(Application.persistentDataPath, "save.json"); }
    }

    /// <summary> Loads the wanter from what was saved under its name, an empty node when nothing was. </summary>
    public void AddWanter(IWantSave wanter) {
        _wanters.Add(wanter);
        wanter.Load(_data[wanter.WanterName] ?? JSON.Parse("{}"));
    }

    public static void DoSave() {
        if (_current == null)
            return;
        foreach (var wanter in _current._wanters) {
            var node = JSON.Parse("{}");
            wanter.Save(node);
            _current._data.Add(wanter.WanterName, node);
        }
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, _current._data.ToString());
    }
}
