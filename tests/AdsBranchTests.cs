using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Code;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.GameType;
using Assets.Code.Init;
using Assets.Code.Screens.Factories;
using Assets.Code.Utils;
using AdSdk;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.beltarix;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using Player;
using UnityEngine;
using Xunit;

namespace Tests {
  // The beltarix ad branches, which the start program never takes (its LORVARELAds replace the
  // beltarix source): the start program's main scene, its controller built with the beltarix API.
  [Collection("engine")]
  public class AdsBranchTests {
    [Fact]
    public void beltarixInterstitialPrecedesReviveItsVideoRevivesAndAnUnloadedAdIsSkipped() {
      var rec = new Session.Recorder();
      var output = new Session().playInProcess(() => {
        Session.run(Session.gates);
        // The started game's scenes make way for a main scene whose controller gets the beltarix API.
        UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.MAIN);
        var main = UnityEngine.Object.FindObjectOfType<Main>();
        WaterSplash.init(main.splashGo, main.smokeGo);
        AudioPlayer.init(new AudioPlayer(main.audioBinding));
        var mc = new ModelsInitPart(main.gameData, F.none<IAPStateProvider>(), rec, new Timing(_ => { }));
        Either<IDelayedInitSubsystem<LORVARELAds>, Option<IBeltarixApi>> beltarix = BeltarixApi.init(false).value.get;
        ASync.StartCoroutine(MainControllerDrasator.init(
          new StageReporting<InitStageName>(_ => { }, _ => { }), (DataForGameTypeDrasator) main.gameData, main.screens,
          F.none<ITLPIAB>(), main.rateUs, main.additionalButtonsPanel, main.background, main.noAds, false,
          main.offerwallButtonPositions, main.menuTerrain, main.backgroundAudio, main.unlockScreens, main.buyWholeGameScreens,
          RxRef.a(false), mc, rec, new DialogFactory(main.canvasForeground, main.gameData.gamePrefabs.dialogPrefab),
          Future.successful(F.unit), Future.unfulfilled<Texture2D>(), F.none<GreedyGameLORVARELManager>(), beltarix,
          new DelayedInitSubsystem<LORVARELConfig>(() => null)
        ));
        Program.frames(10);
        Session.run(Session.lines(
          Session.toWorld1, "press goButton", "wait 1s", Session.FLIP, "wait 1s", "show", "click watchAdButton", "wait 2s", "show"
        ));
        // The loaded interstitial used up elsewhere: the finish's one closes without being shown.
        AdSource.show(AdKind.Interstitial, "elsewhere", _ => { });
        Session.run(Session.FINISH, "wait 5s");
      });
      var shown = Session.shows(output);
      var ev = rec.events.Select(e => e.ToString()).ToList();
      var ads = ev.Where(e => e.StartsWith("ad_shown(")).ToList();
      Assert.Equal(3, ads.Count);
      // The crash's interstitial, reported from the play screen; then the revive screen opens.
      Assert.Contains("screen=Play, paying_user=False, type=Interstitial, video_type=None, action=Completed, error_in_between=False, ad_network=AdSdk)", ads[0]);
      Assert.Equal("screen_view(screen=Revive)", ev[ev.IndexOf(ads[0]) + 1]);
      Assert.Contains("revive [screen]", shown[0]);
      // The ready beltarix video, watched to the end, revives.
      Assert.Contains("screen=Revive, paying_user=False, type=Video, video_type=Reward, action=Completed, error_in_between=False, ad_network=AdSdk)", ads[1]);
      Assert.True(ev.FindIndex(e => e.StartsWith("revive_by_ad(")) > ev.IndexOf(ads[1]));
      Assert.Contains("play [screen]", shown[1]);
      // The level finish's interstitial with no ad loaded: skipped, with an error in between.
      Assert.Contains("screen=Level Finished, paying_user=False, type=Interstitial, video_type=None, action=Skipped, error_in_between=True", ads[2]);
    }
  }
}
