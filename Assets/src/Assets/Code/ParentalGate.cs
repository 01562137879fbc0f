using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  /// <summary>
  /// Asks a grown-up to tap three of the number buttons in the order the question spells out.
  /// </summary>
  public class ParentalGate : MonoBehaviour {
    static readonly string[] words = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };

    [SerializeField] Text question;
    [SerializeField] ParentalButton[] buttons;
    [SerializeField] UIClickForwarder cancel;

    // Ends the open gate as its cancel does; null while no gate is open.
    static System.Action cancelOpen;

    /// <summary>Back ends the open gate as its cancel does. False when none is open.</summary>
    public static bool handleBack() {
      if (cancelOpen == null) return false;
      cancelOpen();
      return true;
    }

    /// <summary>Completes with true once the asked numbers are tapped in order, false at a wrong tap or cancel.</summary>
    public Future<bool> ask() {
      var f = Future<bool>.async(out var p);
      // Active first, so the buttons' Awake has set up their onClick.
      gameObject.SetActive(true);
      var numbers = Enumerable.Range(1, 9).OrderBy(_ => Random.value).Take(buttons.Length).ToArray();
      for (var i = 0; i < buttons.Length; i++) buttons[i].init(numbers[i]);
      var code = numbers.OrderBy(_ => Random.value).Take(3).ToArray();
      question.text = "Ask a grown-up to tap " + string.Join(", ", code.Select(n => words[n]));
      var tapped = 0;
      var subs = new List<ISubscription>();
      void done(bool passed) {
        foreach (var s in subs) s.unsubscribe();
        cancelOpen = null;
        gameObject.SetActive(false);
        p.complete(passed);
      }
      foreach (var b in buttons)
        subs.Add(b.onClick.subscribe(n => {
          if (n != code[tapped]) done(false);
          else if (++tapped == code.Length) done(true);
        }));
      subs.Add(cancel.onClick.subscribe(_ => done(false)));
      cancelOpen = () => done(false);
      return f;
    }
  }
}
