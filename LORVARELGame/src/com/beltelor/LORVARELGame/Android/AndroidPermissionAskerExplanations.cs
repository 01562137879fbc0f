using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Android {
  /// <summary>
  /// The texts shown to the player before Android asks for a permission; an asset under
  /// Resources.
  /// </summary>
  public class AndroidPermissionAskerExplanations : ScriptableObject {
    public const string RESOURCE_PATH = "AndroidPermissionAskerExplanations";

    public static Either<string, AndroidPermissionAskerExplanations> loadFromResource() {
      var explanations = Resources.Load<AndroidPermissionAskerExplanations>(RESOURCE_PATH);
      return explanations
        ? new Either<string, AndroidPermissionAskerExplanations>(explanations)
        : new Either<string, AndroidPermissionAskerExplanations>(
          $"No {nameof(AndroidPermissionAskerExplanations)} in resources at '{RESOURCE_PATH}'"
        );
    }
  }
}
