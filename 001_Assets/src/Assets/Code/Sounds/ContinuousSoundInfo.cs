using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Sounds {
  /// <summary>
  /// Looping music: play keeps one source alive across scenes and does not restart a clip that
  /// is already playing; the music setting mutes and unmutes it.
  /// </summary>
  [CreateAssetMenu]
  public class ContinuousSoundInfo : SoundInfoBase {
    public AudioClip clip;
    public float volume = 1;
    public AudioType type = AudioType.Music;

    [System.NonSerialized] AudioSource source;
    [System.NonSerialized] bool subscribed;

    public bool isPlaying => source && source.isPlaying;

    public AudioSource play() {
      if (!subscribed) {
        subscribed = true;
        (type == AudioType.Music ? Settings.musicEnabled : Settings.soundsEnabled).subscribe(on => {
          if (source) source.volume = on ? volume : 0;
        });
      }
      if (isPlaying) return source;
      if (!source) source = internalPlay(clip, type, null, 1, volume, true, 0).dontDestroyOnLoad();
      else {
        source.volume = enabledFor(type) ? volume : 0;
        source.Play();
      }
      return source;
    }

    public void stop() {
      if (source) source.Stop();
    }
  }
}
