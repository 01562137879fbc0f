using System.Collections.Generic;
using System.Linq;
using Assets.Code.Endless;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Screens.ScreenElements {
  /// <summary>
  /// A world's level select: the LevelButtons under it, in hierarchy order, are the world's levels
  /// from 0 up.
  /// </summary>
  public abstract class LevelSelectPanelBase : ForwardedScreen {
    protected List<LevelButton> buttons = new List<LevelButton>();
    protected readonly Subject<LevelId> _levelButtonClick = new Subject<LevelId>();
    public IObservable<LevelId> levelButtonClick => _levelButtonClick;

    public void init(WorldModel world) {
      this.world = world;
      buttons = GetComponentsInChildren<LevelButton>(true).ToList();
      setLocks();
    }

    void setLocks() {
      for (var i = 0; i < buttons.Count; i++) {
        var level = new LevelId(i);
        buttons[i].setWorld(world, level, world.canPlayLevel(level));
      }
    }

    /// <summary>The mission label shows on the level of this world the current mission asks for.</summary>
    public void initMission(Option<MissionDataWithDesc> mission, PlayerMissions.WorldLevelId highest, uint worldNumber) {
      for (var i = 0; i < buttons.Count; i++) {
        var id = new PlayerMissions.WorldLevelId(worldNumber, new LevelId(i));
        buttons[i].setMissionLabelActive(mission.exists(m => m.isMissionForLevel(id, highest)));
      }
    }

    /// <summary>Every button's click goes to levelButtonClick.</summary>
    public void subscribeButtons() {
      foreach (var b in buttons) b.onClick.subscribe(_levelButtonClick.push);
    }

    /// <summary>The locks follow the levels won since the panel was built.</summary>
    protected virtual void OnEnable() { if (world != null) setLocks(); }
    protected virtual void OnRectTransformDimensionsChange() { }
  }
}
