/*
 * Keeps the previous session's boot-up and last-activity times in an immutable struct; the
 * with-methods return changed copies, and serializedRW stores the two times as a pair.
 */
using System;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Init {
  /// <summary>When the last session booted up and when the player was last active in it.</summary>
  public struct LastSessionData {
    public readonly DateTime lastBootup, lastActivity;

    public LastSessionData(DateTime lastBootup, DateTime lastActivity) {
      this.lastBootup = lastBootup;
      this.lastActivity = lastActivity;
    }

    /// <summary>
    /// Reads the local clock once, so both times are equal.
    /// </summary>
    public static LastSessionData now {
      get {
        var now = DateTime.Now;
        return new LastSessionData(now, now);
      }
    }

    public LastSessionData withLastBootup(DateTime time) => new LastSessionData(time, lastActivity);
    public LastSessionData withLastActivity(DateTime time) => new LastSessionData(lastBootup, time);

    public override string ToString() =>
      $"{nameof(LastSessionData)}[{nameof(lastBootup)}: {lastBootup}, {nameof(lastActivity)}: {lastActivity}]";

    /// <summary>
    /// The pair is boot-up first, then activity; reversing it would swap the two in data already
    /// stored.
    /// </summary>
    public static readonly ISerializedRW<LastSessionData> serializedRW = SerializedRW.map(
      SerializedRW.dateTime.and(SerializedRW.dateTime),
      t => F.some(new LastSessionData(t._1, t._2)),
      d => F.t(d.lastBootup, d.lastActivity)
    );
  }
}
