using UnityEngine;

namespace com.beltelor.LORVARELLib.Utilities {
  /// <summary>The platform the app is built for; Other stands for every platform but Android.</summary>
  public enum AppTargetPlatform : byte { Android, Other }

  public static class AppUtils {
    public static AppTargetPlatform targetPlatform =>
      Application.platform == RuntimePlatform.Android ? AppTargetPlatform.Android : AppTargetPlatform.Other;
  }
}
