using Assets.Code.Utils;
using UnityEngine;

namespace Assets.Code.Sounds {
  public enum AudioType : byte { Sound, Music }

  /// <summary>
  /// Plays clips on new AudioSource objects; sounds follow the sounds setting and music the
  /// music setting, and both go to their AudioPlayer mixer group.
  /// </summary>
  public abstract class SoundInfoBase : ScriptableObject {
    protected static bool enabledFor(AudioType type) =>
      type == AudioType.Music ? Settings.musicEnabled.value : Settings.soundsEnabled.value;

    protected AudioSource internalPlay(
      AudioClip clip, AudioType type, Transform parent, float pitch, float volume, bool loop, float delay
    ) {
      var go = new GameObject($"Sound {name}");
      if (parent) go.transform.SetParent(parent, false);
      var source = go.AddComponent<AudioSource>();
      source.clip = clip;
      source.pitch = pitch;
      source.volume = enabledFor(type) ? volume : 0;
      source.loop = loop;
      if (AudioPlayer.instance != null) source.outputAudioMixerGroup = AudioPlayer.instance.groupFor(type);
      if (delay > 0) source.PlayScheduled(AudioSettings.dspTime + delay);
      else source.Play();
      return source;
    }
  }
}
