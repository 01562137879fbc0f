// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): ints and strings by key, kept in
// the file PlayerPrefs.json in Application.persistentDataPath (the UNITY_PREFS_DIR setting, by
// default ~/.unity-standin). Every change is written at once; the file is read again when the
// setting names another folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
  public static class PlayerPrefs {
    // Key to [kind ("int" or "string"), value as invariant text].
    static Dictionary<string, string[]> entries;
    static string loadedFrom;

    static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

    static Dictionary<string, string[]> prefs {
      get {
        var path = file;
        if (path != loadedFrom) {
          entries = File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path))
            : new Dictionary<string, string[]>();
          loadedFrom = path;
        }
        return entries;
      }
    }

    static void set(string key, string kind, string value) {
      prefs[key] = new[] { kind, value };
      Save();
    }

    // The stored value when it was stored as that kind, else null.
    static string get(string key, string kind) =>
      prefs.TryGetValue(key, out var e) && e[0] == kind ? e[1] : null;

    public static void SetInt(string key, int value) => set(key, "int", value.ToString(CultureInfo.InvariantCulture));
    public static void SetString(string key, string value) => set(key, "string", value);

    // 0 unless stored as an int.
    public static int GetInt(string key) => get(key, "int") is string s ? int.Parse(s, CultureInfo.InvariantCulture) : 0;

    // "" unless stored as a string.
    public static string GetString(string key) => get(key, "string") ?? "";

    public static bool HasKey(string key) => prefs.ContainsKey(key);

    public static void Save() => File.WriteAllText(file, JsonSerializer.Serialize(prefs));
  }
}
