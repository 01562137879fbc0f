/*
 * Fills one world-select button from a WorldModel: the title comes from the default-language
 * listing of its IAP data, and a lock overlay shows while the world is not unlocked. Number and
 * mission label are set by separate calls, and clicks come out through onClick.
 */
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  /// <summary>A world on world select: its number, title, lock and mission label.</summary>
  public class WorldButton : MonoBehaviour {
    public Transform worldIcon;
    [SerializeField] UIClickForwarder button;
    [SerializeField] Text index, title;
    [SerializeField] GameObject locked, missionLabel;

    public IObservable<Unit> onClick => button.onClick;

    public void setIndex(int number) { if (index) index.text = number.ToString(); }

    public void setMissionLabelActive(bool active) { if (missionLabel) missionLabel.SetActive(active); }

    public void setWorld(WorldModel world) {
      if (title) title.text = world.binding.iapData.defaultLanguageListing.title;
      // isUnlocked is read once, so a later unlock needs another setWorld call.
      if (locked) locked.SetActive(!world.isUnlocked.value);
    }
  }
}
