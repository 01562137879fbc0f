/*
 * Runs a birth-year and gender picker. AgeGate holds the scene references, and its nested Init
 * builds a wrap-around list of years and wires slide, arrow, gender and OK input to it. The list
 * runs from 1900 to 2000, then one empty slot, then 2001 to the current year, and the empty slot
 * is selected unless a date of birth is passed in. Each move or gender choice refreshes the three
 * visible year texts and the OK button state. OK completes dateAndGenderSelected only when both a
 * year and a gender are chosen; otherwise it flashes whichever control is missing.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Sounds;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Code.UI;

namespace Code.Init {
  public class AgeGate : MonoBehaviour {
    [UsedImplicitly, SerializeField, NotNull] UIClickForwarder left;
    [UsedImplicitly, SerializeField, NotNull] UIClickForwarder right;
    [UsedImplicitly, SerializeField, NotNull] UIClickForwarder boy;
    [UsedImplicitly, SerializeField, NotNull] UIClickForwarder girl;
    [UsedImplicitly, SerializeField, NotNull] UIClickForwarder ok;
    [UsedImplicitly, SerializeField, NotNull] UIClickForwarder privacyPolicy;
    [UsedImplicitly, SerializeField, NotNull] Transform[] elementsToScale;
    [UsedImplicitly, SerializeField, NotNull] Text text1;
    [UsedImplicitly, SerializeField, NotNull] Text text2;
    [UsedImplicitly, SerializeField, NotNull] Text text3;
    [UsedImplicitly, SerializeField, NotNull] SlideTickerForwarder slideTicker;
    [UsedImplicitly, SerializeField, NotNull] SoundInfo clickSound;
    [UsedImplicitly, SerializeField, NotNull] GameObject okActive;
    [UsedImplicitly, SerializeField, NotNull] GameObject okInactive;
    [UsedImplicitly, SerializeField, NotNull] GameObject boyActive;
    [UsedImplicitly, SerializeField, NotNull] GameObject boyInactive;
    [UsedImplicitly, SerializeField, NotNull] GameObject girlActive;
    [UsedImplicitly, SerializeField, NotNull] GameObject girlInactive;

    public class Init {
      readonly AgeGate binding;
      const int startYear = 1900, splitAfter = 2000;
      int currentElementIdx;

      /// <summary>
      /// Year entries in display order, with a single None entry between splitAfter and splitAfter
      /// + 1 that stands for "no year chosen".
      /// </summary>
      readonly List<Option<int>> elements = new List<Option<int>>();
      Option<Gender> gender = Option<Gender>.None;

      public readonly Future<Tpl<DateTime, Gender>> dateAndGenderSelected;

      public Init(AgeGate binding, Option<DateTime> dateOfBirthOpt, bool showPrivacyPolicy = true) {
        this.binding = binding;
        binding.gameObject.SetActive(true);

        int thisYear = DateTime.Now.Year;
        for (int y = startYear; y <= splitAfter; y++) elements.Add(F.some(y));
        elements.Add(F.none<int>());
        // Points at the None slot just added: years 1900 to 2000 are 101 entries, so the default
        // index is 101.
        currentElementIdx = elements.Count - 1;
        for (int y = splitAfter + 1; y <= thisYear; y++) elements.Add(F.some(y));

        foreach (var dateOfBirth in dateOfBirthOpt) {
          // Maps a year to its index, skipping the None slot for later years: 1990 gives 90, and
          // 2005 gives 2005 - 1900 + 1 = 106.
          currentElementIdx = dateOfBirth.Year - startYear + (dateOfBirth.Year > splitAfter ? 1 : 0);
        }

        updateDisplay();

        // Zero ticks are dropped and the sign is flipped, so a slide tick of -1 moves the
        // selection one entry later.
        var direction = 
          binding.slideTicker.onSlideTick
          .filter(t => t._1 != 0)
          .map(t => -t._1);
        direction.join(
          binding.left.onClick.map(_ => -1)
        ).join(
          binding.right.onClick.map(_ => 1)
        ).subscribe(moveSelection);

        // Only slide movement plays the click sound, at most once per 0.15 s of unscaled time;
        // arrow clicks don't play it.
        direction.onceEvery(0.15f.seconds(), TimeScale.UnityUnscaled).subscribe(
          _ => binding.clickSound.playIfSet()
        );

        dateAndGenderSelected = Future<Tpl<DateTime, Gender>>.async(out var selected);
        // Each tween is built paused and is not auto-killed, so it can be replayed with Restart on
        // every failed OK. Its two yoyo loops scale the element up and then back down.
        var buttonScaleUpAnimation =
          (Func<Transform, float, Tweener>) (
            (t, scale) => 
              t.DOScale(scale, 0.1f).SetLoops(2, LoopType.Yoyo).SetEase(Ease.OutQuad).SetAutoKill(false).Pause()
          );
        var arrowAnimations = binding.elementsToScale.map(t => buttonScaleUpAnimation(t, 1.5f));
        var boyAnim = buttonScaleUpAnimation(binding.boyInactive.transform, 1.2f);
        var girlAnim = buttonScaleUpAnimation(binding.girlInactive.transform, 1.2f);
        ObservableOps.join(
          binding.boy.onClick.map(_ => Gender.Male),
          binding.girl.onClick.map(_ => Gender.Female)
        ).subscribeWhileAlive(binding.gameObject, g => {
          // Refreshes the display so that the OK button state reflects the new gender.
          gender = F.some(g);
          updateDisplay();
          var male = g == Gender.Male;
          // Shows the active image for the chosen gender and the inactive image for the other.
          binding.boyActive.gameObject.SetActive(male);
          binding.boyInactive.gameObject.SetActive(!male);
          binding.girlActive.gameObject.SetActive(!male);
          binding.girlInactive.gameObject.SetActive(male);
        });
        // The completed date is always December 31 of the chosen year, because only the year is
        // picked.
        binding.ok.onClick.subscribeWhileAlive(binding.gameObject, _ => {
          // Empty year is equivalent to not being set.
          var selectedYear = elements[currentElementIdx];
          // Some only when both the year and the gender are set.
          var yearAndGenderOpt = selectedYear.zip(gender);
          // Try completing.
          yearAndGenderOpt.voidFold(
            () => {
              // Flash if year is not selected.
              if (selectedYear.isNone) {
                foreach (var anim in arrowAnimations) anim.Restart();
              }
              // Flash if gender is not selected.
              if (gender.isNone) {
                boyAnim.Restart();
                girlAnim.Restart();
              }
            }, tpl => tpl.ua((year, gender) => selected.tryComplete(
              F.t(new DateTime(year, 12, 31), gender)
            ))
          );
        });
        // When showPrivacyPolicy is false, the button is hidden and gets no click handler.
        binding.privacyPolicy.gameObject.SetActive(showPrivacyPolicy);
        if (showPrivacyPolicy) {
          binding.privacyPolicy.onClick.subscribe(_ => {
          Application.OpenURL(ConsentGate.PRIVACY_POLICY_LINK);
        });
        }
        
      }

      void updateDisplay() {
        // Stores the wrapped index, so later lookups and steps in moveSelection start from a valid
        // position.
        currentElementIdx = wrapElement(currentElementIdx);
        binding.text1.text = elementDisplayText(currentElementIdx - 1);
        binding.text2.text = elementDisplayText(currentElementIdx);
        binding.text3.text = elementDisplayText(currentElementIdx + 1);
        // OK looks active only when the selected entry is a year and a gender is set.
        bool 
          complete = elements[currentElementIdx].isSome && gender.isSome;
        binding.okActive.SetActive(complete);
        binding.okInactive.SetActive(!complete);
      }

      /// <summary>
      /// The None slot shows "----".
      /// </summary>
      string elementDisplayText(int elementIdx) => 
        elements[wrapElement(elementIdx)].map(_ => _.ToString()).getOrElse("----");

      /// <summary>
      /// Loops instead of taking a single modulo, so negative indices and steps larger than the
      /// list still land in range.
      /// </summary>
      int wrapElement(int elementIdx) {
        while (elementIdx < 0) elementIdx += elements.Count;
        while (elementIdx >= elements.Count) elementIdx -= elements.Count;
        return elementIdx;
      }
      
      /// <summary>
      /// Doesn't range-check the index; updateDisplay wraps it right after.
      /// </summary>
      void moveSelection(int steps) {
        currentElementIdx += steps;
        updateDisplay();
      }
    }
  }
}
