/*
 * Shows a popup when a puzzle part is picked up. After a delay in game time, it loads the part's
 * mesh and material, fills the counter texts, slows the game through a timescale multiplier and
 * plays a DOTween sequence on unscaled time. The part grows in and the background fades in. Then
 * the counter appears showing the previous count and changes to the new count. After a short hold,
 * the popup hides itself and the slowdown is switched off again. Awake hides the object, so it is
 * only visible while the sequence plays.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Sequence = DG.Tweening.Sequence;

namespace Assets.Code.Screens {
  public class PuzzlePickUpUI : MonoBehaviour, IMB_Awake {
    [SerializeField] float partAppearTime = 1f;
    [SerializeField] float glowPulsePeriod = 0.2f;
    [SerializeField] float partPulsePeriod = 0.3f;
    [SerializeField] float textFadeInTime = 0.3f;
    [SerializeField] float collectedPartCountScaleOutTime = 0.6f;
    [SerializeField] float collectedPartCountTextChangeTime = 0.4f;
    [SerializeField] float displayUIAfterAnimationFinishedFor = 0.4f;
    [SerializeField] float partInitialScale = 25f;

    [SerializeField] MeshFilter mf;
    [SerializeField] MeshRenderer mr;
    [SerializeField] Transform part;
    [SerializeField] Text currentlyCollectedParts;
    [SerializeField] Text allParts;
    [SerializeField] Image background;
    [SerializeField] Image pulse;

    /// <summary>
    /// Slows the game to 0.1 while active; run switches it on and the sequence's OnComplete
    /// switches it off.
    /// </summary>
    readonly TimeScaleMultiplier timescale = TimeScaleMultiplier.a(0.1f);

    public void Awake() {
      gameObject.SetActive(false);
    }

    public void partPickedUp(
      Modules.Puzzle.PuzzleBox box, Material puzzleMaterial, Mesh partMesh, float delayUI,
      string worldSku
    ) =>
      ASync.WithDelay(delayUI, () => run(box, puzzleMaterial, partMesh, worldSku), ts: TimeScale.Game);

    void run(
      Modules.Puzzle.PuzzleBox box, Material puzzleMaterial, Mesh partMesh, string worldSku
    ) {
      // This count is expected to include the part just picked up; the counter first shows one
      // less and later switches to this value.
      var collectedParts = PuzzleSolveScreen.countCollectedAndSlotted(box, worldSku);
      var allPartCount = PuzzleSolveScreen.partCount(box);

      prepareForAnimating(puzzleMaterial, partMesh, collectedParts, allPartCount);

      timescale.active = true;
      gameObject.SetActive(true);

      var s = animate(collectedParts);
      // Makes the sequence ignore Time.timeScale, so it plays at full speed while the game runs at
      // 0.1.
      s.SetUpdate(true);
      s.Play().OnComplete(() => {
        gameObject.SetActive(false);
        timescale.active = false;
      });
    }

    void prepareForAnimating(
      Material puzzleMaterial, Mesh partMesh, int collectedParts, int allPartCount
    ) {
      mr.sharedMaterial = puzzleMaterial;
      mf.sharedMesh = partMesh;
      
      var partScale = partInitialScale.some();
      // Sets the part's x and y scale to the size that the From() scale tween in animate grows
      // toward from zero.
      part.setScale(x: partScale, y: partScale);
      allParts.text                  = $"/{allPartCount}";
      currentlyCollectedParts.text   = $"{collectedParts - 1}";
      allParts.gameObject.SetActive(false);
      currentlyCollectedParts.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each From() tween starts at the given value and ends at the value the object had when the
    /// tween was created, which prepareForAnimating sets up beforehand.
    /// </summary>
    Sequence animate(int collectedPartCount) => DOTween.Sequence()
      .Append(part.DOScale(endValue: Vector3.zero, duration: partAppearTime).From())
      .Join(background.DOFade(0, duration: partAppearTime).From())
      .AppendCallback(() => {
        allParts.gameObject.SetActive(true);
        currentlyCollectedParts.gameObject.SetActive(true);
        // These pulses are separate tweens, not steps in the sequence, so the sequence does not
        // wait for them; with 7 Yoyo loops they end on the larger scale.
        part   .DOScale(29, duration: partPulsePeriod).SetEase(Ease.Linear).SetLoops(7, LoopType.Yoyo).SetUpdate(true);
        pulse.transform.DOScale(1.3f, duration: glowPulsePeriod).SetEase(Ease.Linear).SetLoops(7, LoopType.Yoyo).SetUpdate(true);
      })
      .Append(allParts.DOFade(0, duration: textFadeInTime).From())
      .Join(currentlyCollectedParts.DOFade(0, duration: textFadeInTime).From())
      .Append(currentlyCollectedParts.transform.DOScale(Vector3.zero, duration: collectedPartCountScaleOutTime).From().SetEase(Ease.OutBounce))
      .InsertCallback(
        partAppearTime + collectedPartCountTextChangeTime,
        () => currentlyCollectedParts.text = $"{collectedPartCount}"
      )
      .AppendInterval(displayUIAfterAnimationFinishedFor)
      .Pause();
  }
}
