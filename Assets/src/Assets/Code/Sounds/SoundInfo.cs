/*
 * Holds a set of clips with random pitch and volume ranges, and plays one of them on demand. play
 * picks a random clip, draws a pitch and a volume from the ranges, scales the volume by the
 * caller's factor, and passes them to internalPlay. It then schedules the returned source's
 * GameObject for destruction. The extension methods play a sound only when one is assigned and
 * report the result as an Option.
 */
using System;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using static UnityEngine.Application;
using static UnityEngine.Object;
using static UnityEngine.Random;
using AdvancedInspector;

namespace Assets.Code.Sounds {
[CreateAssetMenu]
[AdvancedInspector(true)]
public class SoundInfo : SoundInfoBase {
    [NotNull, NonEmpty, Expandable(true, true)]
    public AudioClip[] clips;
    [RangeValue(-3, 3)] 
    public RangeFloat pitchRange = new RangeFloat(1, 1);
    [RangeValue(0, 1)] 
    public RangeFloat volumeRange = new RangeFloat(1, 1);
    public bool customDelay;
    [Inspect("useCustom")]
    public int maxSimultaneousSounds = 4;
    [Inspect("useCustom")]
    public float delayBetweenSounds = 0.2f;
    /// <summary>
    /// The Inspect attributes read this, so the two fields below are shown in the inspector only
    /// while customDelay is ticked.
    /// </summary>
    private bool useCustom => customDelay;

    public AudioSource play(float volume = 1, AudioType type = AudioType.Sound) {
      try {
        var source = internalPlay(
          clips.random().get,
          type, null,
          Range(pitchRange.min, pitchRange.max),
          Range(volumeRange.min, volumeRange.max) * volume,
          false, 0f
        );
        // Destruction comes half a second after the clip ends, so a 2 s clip is removed after 2.5
        // s.
        Destroy(source.gameObject, source.clip.length + 0.5f);
        return source;
      }
      catch (Exception e) {
        Log.d.error(e, this);
        // On failure a new silent AudioSource is returned, so callers still get a usable object;
        // it is destroyed half a second later, as a played one is after its clip.
        var go = new GameObject("Audio error");
        Destroy(go, 0.5f);
        return go.AddComponent<AudioSource>();
      }
    }

    /// <summary>
    /// The inspector shows this action only in play mode.
    /// </summary>
    [Inspect(nameof(isPlaying))]
    public void playFromUnityEvent() {
      play();
    }
    
    private static bool isPlaying() => Application.isPlaying;
  }

  public static class SoundInfoExts {
    /// <summary>
    /// The Unity object truth test makes both null and destroyed assets yield none.
    /// </summary>
    public static Option<AudioSource> playIfSet(this SoundInfo sound) => sound ? sound.play().some() : F.none<AudioSource>();
    public static Option<AudioSource> playIfSet(this Option<SoundInfo> sound) => sound.isSome ? sound.get.playIfSet() : F.none<AudioSource>();
  }
}
