using Assets.Code.Screens.Dialog;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code.Screens.Factories {
  /// <summary>Opens the game's modal dialogs on the foreground canvas.</summary>
  public class DialogFactory : GameEditorLORVARELAds.IDialogs {
    public readonly GameObjectPool<ModalDialog> pool;
    readonly Component canvasForeground;

    public DialogFactory(Component canvasForeground, ModalDialog dialogPrefab) {
      this.canvasForeground = canvasForeground;
      pool = new GameObjectPool<ModalDialog>("Dialogs", dialogPrefab, canvasForeground.transform);
    }

    /// <summary>The parental gate kept (hidden) on the foreground canvas: true when a grown-up passed it.</summary>
    public Future<bool> parentalGate() =>
      canvasForeground.gameObject.GetComponentsInChildren<ParentalGate>(true)[0].ask();

    /// <summary>A message with one button; back does what the button does.</summary>
    public ModalDialog createShortInfo(
      string message, string buttonText, ModalDialog.ButtonColor color,
      float height = 200, ModalDialog.ButtonAction action = null
    ) {
      var button = new ModalDialog.ButtonData(buttonText, color, action);
      return ModalDialog.run(message, button.thiz().t(), pool, button.action);
    }

    /// <summary>Completes with true for yes, false for no or back.</summary>
    public Future<bool> createQuestion(string question, string yes, string no) {
      var f = Future<bool>.async(out var p);
      ModalDialog.run(question, F.these(
        new ModalDialog.ButtonData(yes, ModalDialog.ButtonColor.GREEN, new ModalDialog.BA_Code(() => p.complete(true))),
        new ModalDialog.ButtonData(no, ModalDialog.ButtonColor.ORANGE, new ModalDialog.BA_Code(() => p.complete(false)))
      ), pool, new ModalDialog.BA_Code(() => p.complete(false)));
      return f;
    }

    public Future<bool> editorAdDialog(string message) => createQuestion(message, "Watched", "Skip");
  }
}
