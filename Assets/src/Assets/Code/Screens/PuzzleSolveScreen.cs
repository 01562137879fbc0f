/*
 * Builds the selected world's picture puzzle from per-part states saved in PlayerPrefs, one key
 * per grid cell, and tears it down on disable. enable calls build, which clears first and then
 * clones a part for each collected or slotted cell. Slotted parts sit in their slot with UI events
 * off, and collected ones line up in piecesContainer. A part's onSlotted saves Slotted to its key
 * and refreshes the counter, and any drag start ends a running tutorial and marks it shown.
 */
using System.Collections.Generic;
using Assets.Code.Modules.Puzzle;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  /// <summary>
  /// The selected world's picture puzzle: collected parts are dragged into their slots, slotted
  /// parts stay in place. The tutorial hand shows the first drag until a part is dragged once.
  /// </summary>
  public class PuzzleSolveScreen : Screen {
    /// <summary>In order of progress.</summary>
    public enum PartState : byte { NotCollected, Collected, Slotted }

    [SerializeField] RectTransform slotsContainer, piecesContainer;
    [SerializeField] DraggablePuzzlePart partPrefab;
    [SerializeField] PuzzleSolveScreenTutorial tutorial;
    /// <summary>
    /// slotSize is one grid cell's side in slotsContainer units; pieceSpacing is the x step between
    /// unslotted pieces.
    /// </summary>
    [SerializeField] float slotSize = 100, pieceSpacing = 120;
    [SerializeField] Text slottedCount;

    static readonly PrefVal<bool> tutorialShown = PrefVal.player.boolean("puzzleTutorialShown");
    readonly List<DraggablePuzzlePart.Init> parts = new List<DraggablePuzzlePart.Init>();
    Option<PuzzleSolveScreenTutorial.Init> tutorialRun = F.none<PuzzleSolveScreenTutorial.Init>();

    /// <summary>
    /// The key is puzzlePart|id|x|y, the state is stored as its int, and it reads as NotCollected
    /// when unset.
    /// </summary>
    public static PrefVal<PartState> playerPrefVal(string levelPackUniqueId, int x, int y) =>
      new PrefVal<PartState>(
        $"puzzlePart|{levelPackUniqueId}|{x}|{y}", PartState.NotCollected,
        k => (PartState) PlayerPrefs.GetInt(k), (k, v) => PlayerPrefs.SetInt(k, (int) v), false
      );

    public static int partCount(PuzzleBox box) => box.width * box.height;

    /// <summary>
    /// Works because PartState is ordered: Collected and Slotted both compare &gt;= Collected.
    /// </summary>
    public static int countCollectedAndSlotted(PuzzleBox box, string worldSku) =>
      countAtLeast(box, worldSku, PartState.Collected);

    static int countAtLeast(PuzzleBox box, string worldSku, PartState state) {
      var count = 0;
      for (var x = 0; x < box.width; x++)
        for (var y = 0; y < box.height; y++)
          if (playerPrefVal(worldSku, x, y).value >= state) count++;
      return count;
    }

    public override void enable(IScreenChangeIntent intent) {
      base.enable(intent);
      build();
    }

    public override void disable() {
      clear();
      base.disable();
    }

    void build() {
      // Clearing first keeps a repeat build from leaving the previous parts behind.
      clear();
      var binding = selectedWorld.value.binding;
      var box = binding.puzzleBox;
      // With no puzzle box nothing is shown and the count text is left as it was.
      if (!box) return;
      var sku = binding.iapData.uniqueId;
      var free = 0;
      for (var x = 0; x < box.width; x++)
        for (var y = 0; y < box.height; y++) {
          var pref = playerPrefVal(sku, x, y);
          if (pref.value == PartState.NotCollected) continue;
          // Centres the grid: in a 4-wide box with slotSize 100, x = 0 gives (0.5 - 2) * 100 =
          // -150 and x = 3 gives 150.
          var slotPos = new Vector2(
            (x + 0.5f - box.width / 2f) * slotSize, (y + 0.5f - box.height / 2f) * slotSize
          );
          var part = partPrefab.clone(parent: pref.value == PartState.Slotted ? slotsContainer : piecesContainer);
          part.name = $"Part{x}_{y}";
          part.gameObject.SetActive(true);
          if (box.material) part.renderer.material = box.material;
          // pref is captured per cell, so onSlotted saves to this part's own key.
          var init = new DraggablePuzzlePart.Init(
            part, x, y, new Mesh(), slotPos, slotsContainer, slotSize,
            onSlotted: () => { pref.value = PartState.Slotted; refreshCount(box, sku); },
            onDragStart: finishTutorial, onDragEnd: () => { }
          );
          if (pref.value == PartState.Slotted) {
            part.transform.localPosition = slotPos;
            init.uiEventsHack.enabled = false;
          }
          else {
            part.transform.localPosition = new Vector3(free * pieceSpacing, 0);
            // The tutorial goes to the first unslotted part in x-then-y order, if the tutorial was
            // never finished and one is assigned.
            if (free == 0 && !tutorialShown.value && tutorial)
              tutorialRun = F.some(new PuzzleSolveScreenTutorial.Init(tutorial, part));
            free++;
          }
          parts.Add(init);
        }
      refreshCount(box, sku);
    }

    void refreshCount(PuzzleBox box, string sku) {
      if (slottedCount) slottedCount.text = $"{countAtLeast(box, sku, PartState.Slotted)}/{partCount(box)}";
    }

    void finishTutorial() {
      foreach (var t in tutorialRun) {
        t.finishTutorial();
        tutorialShown.value = true;
      }
      tutorialRun = F.none<PuzzleSolveScreenTutorial.Init>();
    }

    void clear() {
      // Unlike finishTutorial, this ends the hand without marking the tutorial shown.
      foreach (var t in tutorialRun) t.finishTutorial();
      tutorialRun = F.none<PuzzleSolveScreenTutorial.Init>();
      foreach (var p in parts) {
        p.Dispose();
        Destroy(p.backing.gameObject);
      }
      parts.Clear();
    }
  }
}
