/*
 * Holds the main scene's serialized references for the init code. Three fields are private and
 * read through getters: rateUs as an Option, and unlockScreens and buyWholeGameScreens as
 * ImmutableArrays built anew on each read.
 */
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.GameType;
using Assets.Code.Screens;
using Assets.Code.Screens.Unlock;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code {
  /// <summary>Root of the main scene: the scene references the loader hands to the init code.</summary>
  public class Main : MonoBehaviour {
    public DataForGameType gameData;
    public ScreensBinding screens;
    [SerializeField] RateUs _rateUs;
    public Option<RateUs> rateUs => _rateUs.opt();
    public RectTransform additionalButtonsPanel;
    public SpriteRenderer background;
    public UIClickForwarder noAds;
    public OfferwallButtonPositions offerwallButtonPositions;
    public Ferr2DT_PathTerrain menuTerrain;
    public AudioSource backgroundAudio;
    [SerializeField] ItemUnlockScreen[] _unlockScreens;
    public ImmutableArray<ItemUnlockScreen> unlockScreens => _unlockScreens.ensureNotNull().ToImmutableArray();
    [SerializeField] MonoBehaviour[] _buyWholeGameScreens;
    /// <summary>
    /// OfType keeps only the components that implement IHasBuyWholeGameButton, so any MonoBehaviour
    /// can be assigned and the rest are dropped.
    /// </summary>
    public ImmutableArray<IHasBuyWholeGameButton> buyWholeGameScreens =>
      _buyWholeGameScreens.ensureNotNull().OfType<IHasBuyWholeGameButton>().ToImmutableArray();
    public RectTransform canvasForeground;
    public GameObject splashGo;
    public GameObject smokeGo;
    public AudioBinding audioBinding;
  }
}
