/*
 * Drives one button on the level-select screen. setWorld stores the level id, shows the lock image
 * or the objects behind the lock, and turns the optional scale animations on only for playable
 * levels. It also staggers the sinusoid phase by the level's position. onClick turns each
 * forwarded click into the level id.
 */
using System;
using Assets.Code.Models;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.animations;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  public class LevelButton : MonoBehaviour {
    [SerializeField] private Image lockImage;
    [SerializeField] private Text missionLabel;
    [SerializeField] private UnityOptionGameObject puzzlePartIcon = null;
    [SerializeField] private UnityOptionGameObject goBehindLock = null;
    [SerializeField] private UIClickForwarder uiClickForwarder;
    private LevelId levelId;

    /// <summary>
    /// The lambda reads the levelId field when the click fires, so a later setLevelId call changes
    /// what already-subscribed listeners receive.
    /// </summary>
    public IObservable<LevelId> onClick => uiClickForwarder.onClick.map(_ => levelId);

    public Option<GameObject> puzzlePart => puzzlePartIcon;

    public void setMissionLabelActive(bool active) => missionLabel.gameObject.SetActive(active);

    public void setPuzzlePartActive(bool active) {
      foreach (var obj in puzzlePartIcon.value) obj.SetActive(active);
    }

    public void setLevelId(LevelId levelId) => this.levelId = levelId;

    public virtual void setWorld(WorldModel world, LevelId levelId, bool canPlayLevel) {
      setLevelId(levelId);
      lockImage.gameObject.SetActive(!canPlayLevel);
      foreach (GameObject go in goBehindLock.value) {
        go.SetActive(canPlayLevel);
      }

      // opt() turns a missing component into an empty loop, so buttons without the animation are
      // skipped.
      foreach (UIDownScale uiDownScale in gameObject.GetComponent<UIDownScale>().opt()) {
        uiDownScale.enabled = canPlayLevel;
      }

      foreach (SinusoidScale sinusoidScale in gameObject.GetComponent<SinusoidScale>().opt()) {
        sinusoidScale.enabled = canPlayLevel;
        // levelId.value/4 is integer division before /6f. For level 5: 5%4/4f = 0.25 and 1/6f ≈
        // 0.167, so the sum 0.417 times -0.3 gives about -0.125.
        sinusoidScale.setTimeShift((levelId.value%4/4f + levelId.value/4/6f) * -0.3f);
      }
    }
  }
}
