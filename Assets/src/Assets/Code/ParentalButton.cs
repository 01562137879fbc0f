/*
 * A numbered button: init sets the label and the number, and each click emits that number as read
 * at click time.
 */
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  public class ParentalButton : MonoBehaviour {
    [SerializeField] Text label = null;
    int number;

    /// <summary>
    /// Stays null until Awake runs.
    /// </summary>
    public IObservable<int> onClick;

    public void Awake() {
      onClick = gameObject.uiClick().map(_ => number);
    }

    public void init(int number) {
      label.text = number.ToString();
      this.number = number;
    }
  }
}
