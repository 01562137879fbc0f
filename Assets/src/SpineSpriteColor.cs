/*
 * Each frame, copies a sprite's alpha, or its full color when onlyAlpha is true is turned off,
 * onto the Spine skeleton of this object's SkeletonRenderer.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;
using Spine.Unity;
using UnityEngine;

[RequireComponent(typeof(SkeletonRenderer))]
public class SpineSpriteColor : MonoBehaviour, IMB_Update, IMB_Awake {
  [SerializeField, NotNull] SpriteRenderer spriteToGetColorFrom;
  [SerializeField] bool onlyAlpha = true;

  SkeletonRenderer sr;

  public void Awake() {
    sr = GetComponent<SkeletonRenderer>();
  }

  public void Update() {
    // Starting from the skeleton's own color keeps its RGB when only the alpha is copied.
    Color col = sr.skeleton.GetColor();
    if (onlyAlpha)
      col.a = spriteToGetColorFrom.color.a;
    else
      col = spriteToGetColorFrom.color;
    
    sr.skeleton.SetColor(col);
  }
}
