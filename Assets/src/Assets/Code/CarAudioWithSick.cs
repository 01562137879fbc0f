using Assets.Code.Sounds;
using UnityEngine;

namespace Assets.Code {
  public class CarAudioWithSick : CarAudio {
    public AudioClip sickAudio;
    public SoundInfo healSound;
    public SoundInfo gotSickSound;
    public float sickVolume = 1;
    private bool previousState;

    public override void fixedUpdate(bool goForward) {
      if (car == null) return;
      // Clip switches happen only on the frame the state flips, so the looping clip is not
      // restarted every physics step.
      if (car.materialChanged) {
        if (!previousState) {
          audio.clip = sickAudio;
          audio.pitch = 1;
          audio.volume = sickVolume;
          audio.Play();
          if (gotSickSound) gotSickSound.play(1, Sounds.AudioType.Sound);
        }
      }
      else {
        if (previousState) {
          audio.clip = audioClip;
          audio.Play();
          if (healSound) healSound.play(1, Sounds.AudioType.Sound);
        }
        base.fixedUpdate(goForward);
      }
      // Stored last so the next step can detect the transition.
      previousState = car.materialChanged;
    }

    public override void Update() {
      // Normal pitch and volume logic runs only while not sick, keeping the sick clip at pitch 1
      // and sickVolume; the sound setting and pause still mute it.
      if (!previousState) base.Update();
      else audio.volume = sickVolume * volumeMultiplier * pauseMultiplier;
    }
  }
}
