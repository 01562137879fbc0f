using System;
using Assets.Code.Endless;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code {
  /// <summary>Store listing of a world: its id and its title in the default language.</summary>
  [Serializable]
  public class WorldIapData {
    [Serializable]
    public class Listing {
      public string title;
    }

    public string uniqueId;
    public Listing defaultLanguageListing = new Listing();
  }

  /// <summary>Puzzle part grid positions hidden in one level.</summary>
  [Serializable]
  public class PuzzlePartsForLevel {
    [Serializable]
    public struct Part {
      public int x, y;
    }

    public Part[] parts;
  }

  /// <summary>The background of a world: a sprite, or a prefab when one is set.</summary>
  [Serializable]
  public class SpriteOrGameObject {
    public Sprite sprite;
    public GameObject gameObject;

    public Either<Sprite, GameObject> value =>
      gameObject ? F.right<Sprite, GameObject>(gameObject) : new Either<Sprite, GameObject>(sprite);
  }

  /// <summary>Data of one world: its levels, background, store listing and puzzle parts.</summary>
  public class WorldBinding : MonoBehaviour {
    /// <summary>Key prefix of the world's saved progress.</summary>
    public string prefix;
    public WorldIapData iapData = new WorldIapData();
    /// <summary>Coins that buy the world before it is won; 0: not for sale.</summary>
    public int coinsPrice;
    public Level[] levels;
    public SpriteOrGameObject backgroundEither = new SpriteOrGameObject();
    public PuzzlePartsForLevel[] puzzlePartsForLevels = new PuzzlePartsForLevel[0];
    /// <summary>The world's picture puzzle, when it has one.</summary>
    public Modules.Puzzle.PuzzleBox puzzleBox;
    /// <summary>The world's screens, built by their ScreenForwarders when the world is selected.</summary>
    public Screens.CarSelectScreenBase carSelectScreen;
    public Screens.ScreenElements.LevelSelectPanelBase levelSelectScreen;
    public Screens.Forwarded.LevelFinishedScreenBase levelFinishedScreen;

    /// <summary>Set when a puzzle part is picked up, so the level select can animate it.</summary>
    [NonSerialized] public Option<PlayerMissions.WorldLevelId> lastPuzzleCollectedInLevel;
  }

  public class WorldBindingDrasator : WorldBinding {
    public GameObject worldImage;
    public float worldImageScale = 1;
    public Vector3 worldImageOffset;
  }
}
