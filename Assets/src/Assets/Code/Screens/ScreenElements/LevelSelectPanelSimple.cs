/*
 * Drives a level panel that tracks puzzle parts. init shows every button and forwards clicks from
 * all but the puzzle level to the shared level-click stream. Whenever the panel is enabled after
 * init, refresh recounts collected and total parts from their stored states and updates each
 * button's puzzle icon and the counters. If the world records where a part was last collected, an
 * animation flies a puzzle image from that button to the counter on the next frame and then clears
 * the record. handleBack reports whether that animation is still running.
 */
using System.Linq;
using Assets.Code.Endless;
using static Assets.Code.Endless.PlayerMissions;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Component = UnityEngine.Component;

namespace Assets.Code.Screens.ScreenElements {
  public class LevelSelectPanelSimple : LevelSelectPanelBase, IScreenElement {
    
    [SerializeField] [NotNull] Text currentPlacedPuzzleParts;
    [SerializeField] [NotNull] Text maxPuzzlePartCount;
    [SerializeField] [NotNull] Transform animatedPuzzlePieceTarget;
    [SerializeField] [NotNull] Image puzzleImage;
    /// <summary>
    /// Set by refresh and read by the animation to show the count before and after the new part
    /// lands.
    /// </summary>
    private int collectedPuzzleParts;

    private bool puzzleAnimationRunning;

    public void init(WorldModel world) {
      base.init(world);
      for (var i = 0; i < buttons.Count; i++) {
        buttons[i].gameObject.SetActive(true);
        if (i != EndlessLevel.PUZZLE_LEVEL.value)
          buttons[i].onClick.subscribe(levelId => {
            _levelButtonClick.push(levelId);
          });
      }
    }

    protected override void OnEnable() {
      // OnEnable can run before init has supplied a world, in which case nothing is refreshed.
      if (world == null) return;
      
      refresh();

      var lastPuzzleTakenFromOpt = 
        world.binding.lastPuzzleCollectedInLevel.map(
          worldLevelId => buttons[worldLevelId.levelId.value]
      );
      foreach (var lastPuzzleTakenFrom in lastPuzzleTakenFromOpt) {
        ASync.NextFrame(gameObject, () => puzzleUnlockAnimation(lastPuzzleTakenFrom)); 
      }
    }

    private void puzzleUnlockAnimation(LevelButton lastPuzzleTakenFrom) {
      puzzleAnimationRunning = true;
      foreach (var goOfPuzzlePart in lastPuzzleTakenFrom.puzzlePart) {
        puzzleImage.transform.position = goOfPuzzlePart.transform.position;
        puzzleImage.applyAlpha(1f);
        puzzleImage.gameObject.SetActive(true);

        // Shows one less than the refreshed total while the part flies; the completion callback
        // restores the full count, so the counter ticks up as the piece arrives.
        currentPlacedPuzzleParts.text = (collectedPuzzleParts - 1).ToString();
        
        var sequence = puzzlePartAnimation(animatedPuzzlePieceTarget.position, puzzleImage);
        sequence.Play();
        sequence.OnComplete(() => {
          currentPlacedPuzzleParts.text = collectedPuzzleParts.ToString();
          puzzleImage.gameObject.SetActive(false);
          // Clearing the record stops later enables from replaying the animation.
          world.binding.lastPuzzleCollectedInLevel = Option<WorldLevelId>.None;
          puzzleAnimationRunning = false;
        });
      }
    }

    /// <summary>
    /// The move and a 540-degree spin run as one-second tweens started from a callback, alongside
    /// the sequence's own steps: scale to 10 over 0.5 s, back to 2.5 over 0.5 s, then fade out over
    /// 0.2 s. The sequence is returned paused, so the caller starts it.
    /// </summary>
    static Sequence puzzlePartAnimation(Vector3 puzzleTarget, Image animatedPuzzleImage) {
      return 
        DOTween.Sequence()
          .AppendCallback(() => {
            animatedPuzzleImage.transform.DOMove(puzzleTarget, 1f).SetEase(Ease.Linear);
            animatedPuzzleImage.transform.DORotate(new Vector3(0, 0, 540), 1f, RotateMode.FastBeyond360); 
          })
          .Append(animatedPuzzleImage.transform.DOScale(new Vector3(10f, 10f, 1), 0.5f))
          .Append(animatedPuzzleImage.transform.DOScale(new Vector3(2.5f, 2.5f, 1), 0.5f))
          .Append(animatedPuzzleImage.DOFade(0, .2f))
          .Pause()
      ;
    }

    private void refresh() {
      WorldBinding binding = world.binding;
      collectedPuzzleParts = 0;
      var totalPuzzleParts = 0;
      for (var i = 0; i < buttons.Count; i++) {
        var level = new LevelId(i);
        buttons[i].setWorld(world, level,
          level == EndlessLevel.PUZZLE_LEVEL ? collectedPuzzleParts > 0 : world.canPlayLevel(level));
        var puzzleIconActive = false;
        var puzzleOpt = 
          binding.puzzlePartsForLevels.get(i)
            .flatMap(a => F.opt(a.parts));
        foreach (var parts in puzzleOpt) {
          var levelPackUniqueId = binding.iapData.uniqueId;
          parts.ToList().ForEach(part => {
            totalPuzzleParts++;
            var val = PuzzleSolveScreen.playerPrefVal(levelPackUniqueId, part.x, part.y).value;
            if (val == PuzzleSolveScreen.PartState.NotCollected) puzzleIconActive = true;
            else collectedPuzzleParts++;
          });
        }
        buttons[i].setPuzzlePartActive(puzzleIconActive);
      }

      currentPlacedPuzzleParts.text = collectedPuzzleParts.ToString();
      maxPuzzlePartCount.text = totalPuzzleParts.ToString();
    }

    public bool handleBack() => puzzleAnimationRunning;
  }
}
