using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// Ads for the editor, where no ad network runs: every ad is a dialog, and the button picked in
  /// it decides whether a rewarded video counts as watched.
  /// </summary>
  public class GameEditorLORVARELAds : LORVARELAds {
    public interface IDialogs {
      /// <summary>Shows the message; completes with true when closed as watched.</summary>
      Future<bool> editorAdDialog(string message);
    }

    readonly IDialogs dialogs;
    public IRxVal<bool> rewardedAdAvailable { get; } = RxVal.cached(true);

    public GameEditorLORVARELAds(IDialogs dialogs) { this.dialogs = dialogs; }

    public Option<ShowRewardedResult> showRewarded(string placement) =>
      new ShowRewardedResult(dialogs.editorAdDialog($"Editor rewarded video at {placement}. Watched it?")).some();

    public Option<Future<Unit>> showInterstitial(string placement) =>
      dialogs.editorAdDialog($"Editor interstitial at {placement}")
        .map(_ => F.unit).some();
  }
}
