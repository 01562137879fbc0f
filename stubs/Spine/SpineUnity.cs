// Stand-in for the Spine Unity runtime (Spine.Unity.SkeletonRenderer, SkeletonAnimation,
// SpineAnimation attribute, SkeletonExtensions): the components keep their skeleton and animation
// state; SkeletonAnimation moves its state on with the frames (times its timeScale). Nothing is drawn.
using System;
using UnityEngine;

namespace Spine.Unity {
  public class SkeletonRenderer : MonoBehaviour {
    [NonSerialized] public Skeleton skeleton = new Skeleton();
    [NonSerialized] public bool valid;

    public Skeleton Skeleton => skeleton;

    void Awake() => valid = true;
  }

  public class SkeletonAnimation : SkeletonRenderer {
    [NonSerialized] public AnimationState state = new AnimationState();
    public bool loop;
    public float timeScale = 1;

    // Setting it starts that animation on track 0, looping as loop says.
    public string AnimationName {
      get => state.GetCurrent(0)?.animation.Name;
      set {
        if (valid) state.SetAnimation(0, value, loop);
      }
    }

    void Update() => state.Update(Time.deltaTime * timeScale);
  }

  // Marks a string field as naming an animation of the skeleton in dataField; a marker only.
  [AttributeUsage(AttributeTargets.Field)]
  public class SpineAnimation : Attribute {
    public SpineAnimation(string startsWith = "", string dataField = "") { }
  }

  public static class SkeletonExtensions {
    public static Color GetColor(this Skeleton s) => new Color(s.R, s.G, s.B, s.A);

    public static void SetColor(this Skeleton s, Color color) {
      s.R = color.r;
      s.G = color.g;
      s.B = color.b;
      s.A = color.a;
    }
  }
}
