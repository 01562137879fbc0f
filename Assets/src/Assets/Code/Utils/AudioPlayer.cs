using Assets.Code.Sounds;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Code.Utils {
  /// <summary>Mixer groups of the Main scene that played sounds are routed to.</summary>
  public class AudioBinding : MonoBehaviour {
    public AudioMixerGroup soundGroup, musicGroup;
  }

  /// <summary>
  /// Routes sounds to the mixer group of their type; set once after the main scene loads.
  /// </summary>
  public class AudioPlayer {
    public static AudioPlayer instance { get; private set; }
    public static void init(AudioPlayer player) => instance = player;

    readonly AudioBinding binding;

    public AudioPlayer(AudioBinding binding) { this.binding = binding; }

    public AudioMixerGroup groupFor(AudioType type) =>
      binding ? (type == AudioType.Music ? binding.musicGroup : binding.soundGroup) : null;
  }
}
