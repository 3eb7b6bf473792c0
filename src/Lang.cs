using UnityEngine;

namespace utils {
    /// <summary> Локализация: строки из Resources/lang.json по языкам. </summary>
    public class Lang {
        public static Lang Instance { get; private set; }

        private JSONNode _data;

        public SystemLanguage CurLang { get; private set; }

        public Lang() {
            Instance = this;
            CurLang = SystemLanguage.English;
        }

        public void Load() {
            _data = ResStorage.GetJson("lang");
        }

        public void SetLang(SystemLanguage lang) {
            CurLang = lang;
        }

        /// <summary> The key's text in the current language, else in English, else the key itself. </summary>
        public static string Get(string key) {
            var text = Instance.Find(Instance.CurLang, key) ?? Instance.Find(SystemLanguage.English, key);
            return text ?? key;
        }

        private string Find(SystemLanguage lang, string key) {
            var strings = _data != null ? _data[lang.ToString()] : null;
            return strings != null ? strings.GetKey(key, null) : null;
        }
    }
}
