// Stand-in for the Unity engine's audio (AudioSource, AudioClip, AudioListener, AudioSettings,
// UnityEngine.Audio.AudioMixerGroup): keeps the values code sets and whether a source plays;
// makes no sound.
namespace UnityEngine {
  public class AudioClip : Object {
    // No sound data is ever loaded, so every clip is empty.
    public float length => 0;
  }

  public class AudioSource : Behaviour {
    public AudioClip clip;
    public float volume = 1, pitch = 1;
    public bool loop;
    public Audio.AudioMixerGroup outputAudioMixerGroup;
    public bool isPlaying { get; private set; }

    public void Play() => isPlaying = true;
    // Starts at the given time of the audio clock; with no clock here it starts now.
    public void PlayScheduled(double time) => isPlaying = true;
    public void Stop() => isPlaying = false;
  }

  public class AudioListener : Behaviour { }

  public static class AudioSettings {
    // The audio clock, in seconds; it runs with real time.
    public static double dspTime => Time.realtimeSinceStartup;
  }
}

namespace UnityEngine.Audio {
  public class AudioMixerGroup : Object { }
}
