/*
 * Starts or stops the current car's CarAudio when the event fires, depending on the serialized
 * active flag.
 */
using Assets.Code.Screens;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code.MotuCodeEvents {
  [AddComponentMenu("")]
  public class CodeEventSetCarAudioActive : CodeEvent {
    [SerializeField] bool active;
    Option<BaseCar> carOpt => PlayScreen.carInstance;

    public override void onEvent() {
      // Empty when no car instance exists or its sprite object has no CarAudio, so the loop then
      // does nothing.
      var optionCarAudio = carOpt.flatMap(car => F.opt(car.carSprites.gameObject.GetComponent<CarAudio>()));
      foreach (var carAudio in optionCarAudio) {
        if (active)
          carAudio.playAudio();
        else
          carAudio.stopAudio();
      }
    }
  }
}
