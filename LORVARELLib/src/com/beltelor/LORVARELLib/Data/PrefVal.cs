using System;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Data {
  /// <summary>
  /// A value kept in the engine's PlayerPrefs under a key; every read goes to the prefs, so two
  /// PrefVals of one key agree. Reading a missing key gives the default; writing stores the value
  /// and saves the prefs.
  /// </summary>
  public class PrefVal<A> {
    readonly string key;
    readonly Fn<string, A> read;
    readonly Act<string, A> write;
    readonly A defaultValue;

    public PrefVal(string key, A defaultValue, Fn<string, A> read, Act<string, A> write, bool saveDefault) {
      this.key = key;
      this.read = read;
      this.write = write;
      this.defaultValue = defaultValue;
      if (saveDefault && !PlayerPrefs.HasKey(key)) store(defaultValue);
    }

    public A value {
      get => PlayerPrefs.HasKey(key) ? read(key) : defaultValue;
      set => store(value);
    }

    void store(A a) {
      write(key, a);
      PlayerPrefs.Save();
    }

    /// <summary>An IRxRef that starts with the stored value and stores every value set on it.</summary>
    public IRxRef<A> toRxRef() {
      var rx = new RxRef<A>(value);
      var initial = true;
      // The first call only hands over the current value, which needs no store.
      rx.subscribe(a => {
        if (initial) initial = false;
        else value = a;
      });
      return rx;
    }

    public override string ToString() => $"{nameof(PrefVal<A>)}({key}: {value})";
  }

  public class PrefValStorage {
    public PrefVal<bool> boolean(string key, bool defaultValue = false) =>
      new PrefVal<bool>(key, defaultValue, k => PlayerPrefs.GetInt(k) != 0, (k, v) => PlayerPrefs.SetInt(k, v ? 1 : 0), false);

    /// <summary>The default is stored at the first read, so it stays fixed on later runs.</summary>
    public PrefVal<int> integer(string key, int defaultValue = 0) =>
      new PrefVal<int>(key, defaultValue, k => PlayerPrefs.GetInt(k), PlayerPrefs.SetInt, saveDefault: true);

    public PrefVal<string> str(string key, string defaultValue, bool saveDefault = false) =>
      new PrefVal<string>(key, defaultValue, k => PlayerPrefs.GetString(k), PlayerPrefs.SetString, saveDefault);

    /// <summary>The default is stored at the first read, so it stays fixed on later runs.</summary>
    public PrefVal<DateTime> dateTime(string key, DateTime defaultValue) =>
      custom(key, defaultValue, SerializedRW.dateTime, saveDefault: true);

    /// <summary>
    /// Any value, stored as the serializer's bytes in base64. Bytes that don't read back give the
    /// default.
    /// </summary>
    public PrefVal<A> custom<A>(string key, A defaultValue, ISerializedRW<A> rw, bool saveDefault = false) =>
      new PrefVal<A>(
        key, defaultValue,
        k => {
          try {
            return rw.deserialize(Convert.FromBase64String(PlayerPrefs.GetString(k)), 0)
              .fold(defaultValue, i => i.value);
          }
          catch (FormatException) {
            return defaultValue;
          }
        },
        (k, v) => PlayerPrefs.SetString(k, Convert.ToBase64String(rw.serialize(v).toArray())),
        saveDefault
      );
  }

  public static class PrefVal {
    /// <summary>Values kept in the engine's player prefs.</summary>
    public static readonly PrefValStorage player = new PrefValStorage();
  }
}
