/*
 * Each click flips Settings.soundsEnabled, and each value of that setting is passed to setEnabled
 * while the object lives.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Screens.Bindings {
  public class SoundToggle : ToggleBinding, IMB_Start {
    public void Start() {
      uiClick.subscribe(_ => Settings.soundsEnabled.value = !Settings.soundsEnabled.value);
      Settings.soundsEnabled.subscribeWhileAlive(gameObject, setEnabled);
    }
  }
}
