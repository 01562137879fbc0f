/*
 * A row of block elements whose count follows maxActions and whose filled state follows
 * activeActions. Setting maxActions clones elementPrefab under container, or under this object
 * when container is unset, until the count matches. It removes surplus blocks from the end, then
 * refreshes every block. Setting activeActions only refreshes. The with* helpers reach only the
 * blocks that are BlockBarElementWithGradientAndState and silently skip the others.
 */
using System.Collections.Generic;
using Assets.Code.Bindings;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.modules.legacy_block_bar {
  /// <summary>One block of a BlockBar, filled while its index is below the bar's active count.</summary>
  public abstract class BlockBarElement : MonoBehaviour {
    protected abstract void activate();
    protected abstract void deactivate();
    internal void setActive(bool active) { if (active) activate(); else deactivate(); }
  }

  /// <summary>
  /// A row of maxActions blocks cloned from elementPrefab; the first activeActions are active.
  /// </summary>
  public class BlockBar : MonoBehaviour {
    [SerializeField] BlockBarElement elementPrefab;
    [SerializeField] Transform container;
    readonly List<BlockBarElement> elements = new List<BlockBarElement>();
    int _maxActions, _activeActions;

    public int maxActions {
      get => _maxActions;
      set {
        _maxActions = value;
        var parent = container ? container : transform;
        while (elements.Count < value) {
          var e = elementPrefab.clone(parent: parent);
          e.gameObject.SetActive(true);
          elements.Add(e);
        }
        while (elements.Count > value) {
          Destroy(elements[elements.Count - 1].gameObject);
          elements.RemoveAt(elements.Count - 1);
        }
        // Hides the template only when it sits under the same parent, so it does not show as an
        // extra block; clones are switched on by the loop above either way.
        if (elementPrefab.transform.parent == parent) elementPrefab.gameObject.SetActive(false);
        refresh();
      }
    }

    public int activeActions {
      get => _activeActions;
      set { _activeActions = value; refresh(); }
    }

    void refresh() {
      // Example: with 5 blocks and activeActions 2, blocks 0 and 1 activate and 2 to 4 deactivate;
      // a value of 5 or more fills all, 0 or less fills none.
      for (var i = 0; i < elements.Count; i++) elements[i].setActive(i < _activeActions);
    }

    public void withEachElement(Act<BlockBarElementWithGradientAndState> act) =>
      withEachIndAndElement((_, e) => act(e));

    public void withEachIndAndElement(Act<int, BlockBarElementWithGradientAndState> act) {
      for (var i = 0; i < elements.Count; i++) {
        var e = elements[i] as BlockBarElementWithGradientAndState;
        if (e) act(i, e);
      }
    }

    public void withIndElement(int index, Act<BlockBarElementWithGradientAndState> act) {
      // An index outside the current blocks is ignored rather than thrown on.
      if (index < 0 || index >= elements.Count) return;
      var e = elements[index] as BlockBarElementWithGradientAndState;
      if (e) act(e);
    }
  }
}
