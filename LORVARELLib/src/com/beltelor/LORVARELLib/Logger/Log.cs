using System;

namespace com.beltelor.LORVARELLib.Logger {
  public enum LogLevel : byte { VERBOSE = 10, DEBUG = 20, INFO = 30, WARN = 40, ERROR = 50 }

  public interface ILog {
    LogLevel level { get; }
    void verbose(object o);
    void debug(object o);
    void info(object o);
    void warn(object o);
    void error(object o);
    void error(object o, Exception e);
    void error(object o, UnityEngine.Object context);
  }

  public static class ILogExts {
    public static bool willLog(this ILog log, LogLevel l) => l >= log.level;
    public static bool isVerbose(this ILog log) => log.willLog(LogLevel.VERBOSE);
    public static bool isDebug(this ILog log) => log.willLog(LogLevel.DEBUG);
    public static bool isInfo(this ILog log) => log.willLog(LogLevel.INFO);
    public static bool isWarn(this ILog log) => log.willLog(LogLevel.WARN);
  }

  /// <summary>
  /// Writes to the engine's log (UnityEngine.Debug): verbose, debug and info as Log, warn as
  /// LogWarning, error as LogError. Messages below level are dropped.
  /// </summary>
  public class UnityLog : ILog {
    public LogLevel level { get; }

    public UnityLog(LogLevel level) { this.level = level; }

    void write(LogLevel l, object o) {
      if (!this.willLog(l)) return;
      var msg = $"[{l}] {o}";
      switch (l) {
        case LogLevel.WARN: UnityEngine.Debug.LogWarning(msg); break;
        case LogLevel.ERROR: UnityEngine.Debug.LogError(msg); break;
        default: UnityEngine.Debug.Log(msg); break;
      }
    }

    public void verbose(object o) => write(LogLevel.VERBOSE, o);
    public void debug(object o) => write(LogLevel.DEBUG, o);
    public void info(object o) => write(LogLevel.INFO, o);
    public void warn(object o) => write(LogLevel.WARN, o);
    public void error(object o) => write(LogLevel.ERROR, o);
    public void error(object o, Exception e) => write(LogLevel.ERROR, $"{o}\n{e}");
    /// <summary>Names the engine object the error is about.</summary>
    public void error(object o, UnityEngine.Object context) => write(LogLevel.ERROR, $"{o} (in {context})");
  }

  public static class Log {
    /// <summary>The default logger, at INFO.</summary>
    public static readonly ILog @default = new UnityLog(LogLevel.INFO);

    /// <summary>Short name for the default logger.</summary>
    public static ILog d => @default;
  }
}
