/*
 * Each time the object is enabled, it picks one of the inspector-listed Spine animation names at
 * random and assigns it to the skeleton animation, but only when the skeleton is valid.
 */
using System;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;
using Spine.Unity;
using UnityEngine;

namespace Assets.MiniScripts {
  class SpineRandomAnimation : MonoBehaviour, IMB_OnEnable {

    [SerializeField, NotNull] private SkeletonAnimation spineAnimation;
    [Serializable] private struct AnimationName {
      [SerializeField, SpineAnimation("", "spineAnimation")]
      public string name;
    }
    [SerializeField] private AnimationName[] animationNames;

    [Inspect]
    void getReference() {
      spineAnimation = GetComponent<SkeletonAnimation>();
    }

    public void OnEnable() {
      // An empty list would make Range(0, 0) return 0 and index past the end of the array.
      if (animationNames.Length == 0) return;
      if (spineAnimation.valid)
        spineAnimation.AnimationName = animationNames[UnityEngine.Random.Range(0, animationNames.Length)].name;
    }
  }
}
