/*
 * A block bar element whose gradient colors follow one of four states, and which can pulse its
 * scale. The base class hooks activate and deactivate map to Filled and Unfilled. Every setState
 * stores the state and then calls refresh, which copies the matching serialized color pair into
 * the gradient.
 */
using System;
using com.beltelor.LORVARELLib.Components.gradient;
using DG.Tweening;
using JetBrains.Annotations;
using Assets.modules.legacy_block_bar;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace Assets.Code.Bindings {
  public class BlockBarElementWithGradientAndState : BlockBarElement {
    [SerializeField] private float scaleFactor = 1.1f;
    [SerializeField] private float duration = .5f;
    [NotNull, SerializeField] private GradientSimple gradient;
    /// <summary>
    /// Holds one top and bottom color pair per State member; gradientColor picks the pair for the
    /// current _state.
    /// </summary>
    [SerializeField] private GradientInfo filled, disabled, unfilled, filledSecondTime;

    public enum State : byte { Disabled, Unfilled, Filled, FilledSecondTime }

    [Serializable]
    private struct GradientInfo {
      /// <summary>
      /// FormerlySerializedAs lets data saved under the names topColor and bottomColor still load
      /// into these renamed private fields.
      /// </summary>
      [FormerlySerializedAs("topColor"), SerializeField]
      private Color _topColor;
      public Color topColor => _topColor;

      [FormerlySerializedAs("bottomColor"), SerializeField]
      private Color _bottomColor;
      public Color bottomColor => _bottomColor;
    }

    /// <summary>
    /// Starts as Unfilled, but no colors are pushed into the gradient until setState runs, either
    /// directly or through activate or deactivate.
    /// </summary>
    private State _state = State.Unfilled;

    private GradientInfo gradientColor {
      get {
        switch (_state) {
          case State.Disabled: return disabled;
          case State.Unfilled: return unfilled;
          case State.Filled: return filled;
          case State.FilledSecondTime: return filledSecondTime;
          // Reached only by a byte value outside the four named members, such as one produced by a
          // cast.
          default: throw new ArgumentOutOfRangeException(nameof(_state), _state, null);
        }
      }
    }

    protected override void activate() => setState(State.Filled);
    protected override void deactivate() => setState(State.Unfilled);

    public void setState(State state) {
      _state = state;
      refresh();
    }

    /// <summary>
    /// Scales relative to the current scale. With 1.1 and .5 it reaches 110% at 0.5 s and is back
    /// at 1 s; a call during the pulse first completes it, so the new pulse starts from the rest scale.
    /// </summary>
    public void animate() {
      DOTween.Kill(transform, true);
      gameObject.transform.DOScale(transform.localScale * scaleFactor, duration).SetLoops(2, LoopType.Yoyo).Play();
    }

    private void refresh() {
      var grad = gradientColor;
      gradient.topColor    = grad.topColor;
      gradient.bottomColor = grad.bottomColor;
      // Setting the colors alone does not rebuild the mesh, so the Graphic is marked dirty to show
      // the new gradient.
      gradient.GetComponent<Graphic>().SetVerticesDirty();
    }
  }
}
