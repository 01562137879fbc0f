/*
 * Replaces the texture of a serialized SpriteRenderer with one picked at random from a list that
 * the subclass supplies. The swap happens in a callback that Awake registers with
 * Screens.PlayScreen.onPlayScreenInitialized, not in Awake itself.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  public abstract class GreedyGameNativeAd : MonoBehaviour, IMB_Awake {
    [SerializeField] private SpriteRenderer spriteToReplace;

    public abstract IList<Texture2D> textureSource { get; }

    public void Awake() {
      Screens.PlayScreen.onPlayScreenInitialized(ps => {
        var texture = textureSource.random();
        if (texture.isSome) {
          var tex = texture.get;
          spriteToReplace.replaceSpriteTexture(tex);
          if (shouldLog) Log.d.verbose($"Replaced texture with {tex}");
        }
        else onNoTexture();
      });
    }

    /// <summary>
    /// Runs from that callback when random() yields nothing, for example on an empty textureSource.
    /// Overrides can replace the default of deactivating the object.
    /// </summary>
    protected virtual void onNoTexture() {
      gameObject.SetActive(false);
      if (shouldLog) log("No texture, disabling game object.");
    }

    protected bool shouldLog => Log.d.isVerbose();
    protected void log(object o) => Log.d.verbose($"[{nameof(GreedyGameNativeAd)}|{name}] {o}");
  }
}
