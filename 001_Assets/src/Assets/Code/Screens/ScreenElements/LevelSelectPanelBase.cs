using System.Collections.Generic;
using System.Linq;
using Assets.Code.Models;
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
      for (var i = 0; i < buttons.Count; i++) {
        var level = new LevelId(i);
        buttons[i].setWorld(world, level, world.canPlayLevel(level));
      }
    }

    /// <summary>Every button's click goes to levelButtonClick.</summary>
    public void subscribeButtons() {
      foreach (var b in buttons) b.onClick.subscribe(_levelButtonClick.push);
    }

    protected virtual void OnEnable() { }
    protected virtual void OnRectTransformDimensionsChange() { }
  }
}
