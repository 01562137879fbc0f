/*
 * Exposes a spinner Image, assigned in the Unity inspector, as a read-only property.
 */
using UnityEngine;
using UnityEngine.UI;

public class LORVARELGameBlockUI : MonoBehaviour {
  [SerializeField] Image _spinner;
  public Image spinner => _spinner;
}
