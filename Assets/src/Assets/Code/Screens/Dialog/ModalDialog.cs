/*
 * Shows a message, an optional input field and up to two tinted buttons on dialogs borrowed from a
 * pool. run and runInput borrow a dialog and turn their buttons into a label and colour plus a
 * function that yields the action at click time. show fills the parts, subscribes the buttons and
 * appends the dialog to the static open list. A button click or handleBack then calls close, which
 * takes the dialog off the list, drops both click subscriptions, hides it and returns it to the
 * pool before running the chosen action. That list is shared by all dialogs, with the newest at
 * the end.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Dialog {
  /// <summary>
  /// A dialog on the foreground canvas: a message, an optional input field and up to two buttons
  /// ("Button1" for the first of the These, "Button2" for the second). The newest open dialog takes
  /// back first. Parts missing from the prefab are built on first use.
  /// </summary>
  public class ModalDialog : MonoBehaviour {
    /// <summary>
    /// colorOf tints GREEN with the green value and every other value with orange.
    /// </summary>
    public enum ButtonColor { GREEN, ORANGE }

    /// <summary>
    /// Run by close only after the dialog is hidden and back in the pool.
    /// </summary>
    public abstract class ButtonAction {
      public abstract void run();
    }

    public sealed class BA_Code : ButtonAction {
      readonly Action code;
      public BA_Code(Action code) { this.code = code; }
      public override void run() => code();
    }

    /// <summary>
    /// The private constructor leaves the shared instance as the only one; it stands in wherever a
    /// null action is given.
    /// </summary>
    public sealed class BA_NoOp : ButtonAction {
      BA_NoOp() { }
      public static readonly BA_NoOp instance = new BA_NoOp();
      public override void run() { }
    }

    public struct ButtonCommonData {
      public readonly string text;
      public readonly ButtonColor color;
      public ButtonCommonData(string text, ButtonColor color) { this.text = text; this.color = color; }
    }

    /// <summary>
    /// The constructors replace a null action with BA_NoOp.instance, so run never has to check it.
    /// </summary>
    public struct ButtonData {
      public readonly ButtonCommonData common;
      public readonly ButtonAction action;
      public ButtonData(ButtonCommonData common, ButtonAction action) {
        this.common = common;
        this.action = action ?? BA_NoOp.instance;
      }
      public ButtonData(string text, ButtonColor color, ButtonAction action = null)
        : this(new ButtonCommonData(text, color), action) { }
    }

    static readonly Color green = new Color(0.3f, 0.75f, 0.25f, 1), orange = new Color(1f, 0.6f, 0.1f, 1);
    static Color colorOf(ButtonColor c) => c == ButtonColor.GREEN ? green : orange;

    [SerializeField] Text text;
    [SerializeField] InputField input;
    [SerializeField] UIClickForwarder button1, button2;

    /// <summary>
    /// Holds each dialog from the end of show until close, in the order shown, so the last entry is
    /// the one back closes.
    /// </summary>
    static readonly List<ModalDialog> open = new List<ModalDialog>();

    /// <summary>
    /// Set by show, where a null argument becomes BA_NoOp, so close can always call run on it.
    /// </summary>
    ButtonAction onBack;
    GameObjectPool<ModalDialog> pool;
    /// <summary>
    /// Both start as empty subscriptions so the first setButton can unsubscribe without a null
    /// check.
    /// </summary>
    ISubscription sub1 = Subscription.empty, sub2 = Subscription.empty;

    public string inputText => input.text;

    /// <summary>Back closes the newest dialog with its dismiss action. False when none is open.</summary>
    public static bool handleBack() {
      if (open.Count == 0) return false;
      var d = open[open.Count - 1];
      d.close(d.onBack);
      return true;
    }

    /// <summary>
    /// Wraps each fixed action in a function so that show takes these and runInput's text-reading
    /// actions in the same shape.
    /// </summary>
    public static ModalDialog run(
      string message, These<ButtonData, ButtonData> buttons, GameObjectPool<ModalDialog> pool, ButtonAction onBack
    ) {
      var d = pool.borrow();
      d.show(message, false, pool, onBack,
        buttons.thisValue.map(b => t(b.common, () => b.action)),
        buttons.thatValue.map(b => t(b.common, () => b.action)));
      return d;
    }

    static Tpl<ButtonCommonData, Fn<ButtonAction>> t(ButtonCommonData c, Fn<ButtonAction> a) => F.t(c, a);

    /// <summary>
    /// ensureParts runs first because every later step reads text, input or the buttons. show casts
    /// the input's placeholder to Text, so a prefab's placeholder must be a Text.
    /// </summary>
    internal void show(
      string message, bool withInput, GameObjectPool<ModalDialog> pool, ButtonAction onBack,
      Option<Tpl<ButtonCommonData, Fn<ButtonAction>>> first, Option<Tpl<ButtonCommonData, Fn<ButtonAction>>> second,
      string placeholder = ""
    ) {
      ensureParts();
      name = "Dialog";
      ((Text) input.placeholder).text = placeholder;
      this.pool = pool;
      this.onBack = onBack ?? BA_NoOp.instance;
      text.text = message;
      input.gameObject.SetActive(withInput);
      // A dialog from the pool may still hold text typed in its last use.
      input.text = "";
      // Each old subscription is handed in, so a reused dialog drops its previous click handler
      // before it gets the new one.
      sub1 = setButton(button1, first, sub1);
      sub2 = setButton(button2, second, sub2);
      // Moves the dialog after its siblings, so it draws over dialogs opened earlier.
      transform.SetSiblingIndex(int.MaxValue);
      gameObject.SetActive(true);
      open.Add(this);
    }

    /// <summary>
    /// Hides the button when data is empty. Otherwise it writes the label into every Text below the
    /// button, inactive ones included, and tints its Image when there is one. The click handler
    /// does nothing unless the dialog is still open, so a click after close is ignored. The action
    /// function is evaluated as close's argument, before close hides the dialog.
    /// </summary>
    ISubscription setButton(
      UIClickForwarder button, Option<Tpl<ButtonCommonData, Fn<ButtonAction>>> data, ISubscription old
    ) {
      old.unsubscribe();
      button.gameObject.SetActive(data.isSome);
      foreach (var d in data) {
        foreach (var label in button.GetComponentsInChildren<Text>(true)) label.text = d._1.text;
        var image = button.GetComponent<Image>();
        if (image) image.color = colorOf(d._1.color);
        return button.onClick.subscribe(_ => { if (open.Contains(this)) close(d._2()); });
      }
      return Subscription.empty;
    }

    /// <summary>Hides the dialog first, so the action may open the next dialog from the same pool.</summary>
    void close(ButtonAction action) {
      open.Remove(this);
      sub1.unsubscribe(); sub2.unsubscribe();
      gameObject.SetActive(false);
      pool.release(this);
      action.run();
    }

    /// <summary>
    /// Builds only the references that are missing, so a prefab that already has every part is left
    /// as it is.
    /// </summary>
    void ensureParts() {
      if (!text) text = child("Text").AddComponent<Text>();
      if (!input) input = child("Input").AddComponent<InputField>();
      if (!input.placeholder) {
        input.placeholder = new GameObject("Placeholder").AddComponent<Text>();
        input.placeholder.transform.SetParent(input.transform, false);
      }
      if (!button1) button1 = makeButton("Button1");
      if (!button2) button2 = makeButton("Button2");
    }

    /// <summary>
    /// Each built part gets a RectTransform and keeps its local layout under the dialog, because
    /// worldPositionStays is false.
    /// </summary>
    GameObject child(string name) {
      var go = new GameObject(name);
      go.AddComponent<RectTransform>();
      go.transform.SetParent(transform, false);
      return go;
    }

    /// <summary>
    /// The Image is what setButton tints, and the child Text is the label it fills.
    /// </summary>
    UIClickForwarder makeButton(string name) {
      var go = child(name);
      go.AddComponent<Image>();
      var label = new GameObject("Text");
      label.AddComponent<Text>();
      label.transform.SetParent(go.transform, false);
      return go.AddComponent<UIClickForwarder>();
    }
  }

  public static class ModalInputDialog {
    public struct ButtonData {
      public readonly ModalDialog.ButtonCommonData common;
      public readonly Fn<string, ModalDialog.ButtonAction> action;
      public ButtonData(string text, ModalDialog.ButtonColor color, Fn<string, ModalDialog.ButtonAction> action = null) {
        common = new ModalDialog.ButtonCommonData(text, color);
        // With no action given, the button closes the dialog whatever was typed.
        this.action = action ?? (_ => ModalDialog.BA_NoOp.instance);
      }
    }

    /// <summary>A dialog with an input field; a button's action gets the text typed at its click.</summary>
    public static ModalDialog runInput(
      string title, string placeholder, These<ButtonData, ButtonData> buttons,
      GameObjectPool<ModalDialog> pool, ModalDialog.ButtonAction onBack
    ) {
      // conv's lambdas capture d, so d must be borrowed before conv runs.
      var d = pool.borrow();
      // The typed text is read only when the button is clicked, and close does not clear it first,
      // so the action sees what was in the field at that moment.
      Option<Tpl<ModalDialog.ButtonCommonData, Fn<ModalDialog.ButtonAction>>> conv(Option<ButtonData> b) =>
        b.map(bd => F.t(bd.common, (Fn<ModalDialog.ButtonAction>) (() => bd.action(d.inputText))));
      d.show(title, true, pool, onBack, conv(buttons.thisValue), conv(buttons.thatValue), placeholder);
      return d;
    }
  }
}
