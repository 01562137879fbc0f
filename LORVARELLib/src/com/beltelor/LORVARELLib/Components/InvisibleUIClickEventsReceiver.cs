using UnityEngine.UI;

namespace com.beltelor.LORVARELLib.Components {
  /// <summary>
  /// A graphic that draws nothing, so an object without a visible UI graphic still catches the
  /// UI's pointer events while raycastTarget and enabled are on.
  /// </summary>
  public class InvisibleUIClickEventsReceiver : Graphic {}
}
