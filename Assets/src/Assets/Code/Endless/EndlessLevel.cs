/*
 * Builds a side-scrolling track from part prefabs chained end to end along x, as a fixed authored
 * level (normal or puzzle) or as an endless run. Awake hides every authored part; a start method
 * then fills activeParts, puts the car at the first part's start and registers a per-frame
 * callback. Each frame recalculateCurrent moves currentDriving to the part under the car and sets
 * the level's death line from it. In endless mode the same callback spawns a part ahead from a
 * queue of four random picks, or else destroys the oldest part behind, or else rebuilds background
 * terrain, doing at most one of these per frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Models;
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Utilities;
using AdvancedInspector;

namespace Assets.Code.Endless {
  public class EndlessLevel : MonoBehaviour, IMB_Start, IMB_Awake {
    [NonSerialized] public const int WORLD_COUNT = 5;
    [NonSerialized] public const int LEVEL_COUNT = 7;
    public static readonly LevelId PUZZLE_LEVEL = new LevelNumber(7);
    [SerializeField][Help(HelpType.Info,"-2 = puzzle level, -1 = endless level, 0 ... normal levels")]
    int levelToTest = -1;
    public static readonly LevelId ENDLESS_LVL = new LevelNumber(6);
    public Vector3 playerStartPos { get; private set; }
    public GameMode gameMode { get; private set; }
    readonly LinkedList<EndlessPartBinding> activeParts = new LinkedList<EndlessPartBinding>();
    [SerializeField] Level level;
    [SerializeField] EndlessPartBinding[] parts;
    [SerializeField] EndlessPartBinding[] partsWithEvents;
    [SerializeField] LevelFromParts[] levels;
    [SerializeField] LevelFromParts puzzleLevel;
    [SerializeField] GameObject finishPrefab;
    [SerializeField] EndlessLevelBackgroundTerrains backgroundTerrainsPrefab;
    // increases space between blocks in meters
    [SerializeField] float blockSpacingSize;
    // every n blocks increment block spacing
    [SerializeField] uint increaseBlockSpacingEveryNBlocks;

    [Serializable]
    public class LevelFromParts {
      public EndlessPartBinding[] parts;
    }

    public enum GameMode {
      None = 0,
      Endless = 1,
      Normal = 2
    }

    public void Awake() {
      // Hides every authored part, including those that endless mode clones, so only parts enabled
      // by a start method or spawned clones are visible.
      foreach (var part in parts.Concat(partsWithEvents).Concat(levels.SelectMany(a => a.parts)).Concat(puzzleLevel.parts)) {
        part.gameObject.SetActive(false);
      }
      if(backgroundTerrainsPrefab) backgroundTerrains = backgroundTerrainsPrefab.clone(Vector3.zero, Quaternion.identity, transform);
    }

    Vector3 lastPos;
    BaseCar car;
    [NonSerialized]
    public LinkedListNode<EndlessPartBinding> currentDriving;

    /// <summary>
    /// Chains the level's parts in order and records each start position plus the last end position
    /// as the outline for a forced background rebuild, before the car is placed.
    /// </summary>
    void startLevelBase(LevelFromParts levelData, BaseCar car) {
      gameMode = GameMode.Normal;
      this.car = car;
      foreach (var part in levelData.parts) {
        activeParts.AddLast(part);
        pointsForBackgroundGen.Add(part.startPos.position);
        part.initRandomlyEnabledElements(gameMode);
      }
      pointsForBackgroundGen.Add(levelData.parts.Last().endPos.position);
      regenerateBackground(true);
      currentDriving = activeParts.First;
      enablePartsForLevel(levelData);

      playerStartPos = activeParts.First.Value.playerStartPos.position;
      car.transform.position = playerStartPos;
      Instantiate(finishPrefab, levelData.parts.Last().playerFinishPos.position, Quaternion.identity).transform.SetParent(transform);
      ASync.EveryFrame(this, () => {
        recalculateCurrent();
        return true;
      });
    }
    public void startPuzzleLevel(BaseCar car) => startLevelBase(puzzleLevel, car);
    public void startLevel(int lvlNumber, BaseCar car) => startLevelBase(levels.a(lvlNumber), car);

    public void startEndless(BaseCar car) {
      gameMode = GameMode.Endless;
      // Endless runs discard the authored background terrains, so later regenerateBackground calls
      // return false.
      Destroy(backgroundTerrains.gameObject);
      backgroundTerrains = null;
      this.car = car;
      calculateNextEventCounter();
      spawnIfNeeded(gameMode);
      currentDriving = activeParts.First;
      playerStartPos = activeParts.First.Value.playerStartPos.position;
      car.transform.position = playerStartPos;

      regenerateBackground(true);

      // The nested checks mean a frame spawns, destroys or regenerates background, never more than
      // one, spreading the work across frames.
      ASync.EveryFrame(this, () => {
        var spawned = spawnIfNeeded(gameMode);
        recalculateCurrent();
        if (!spawned) {
          var destroyed = destroyOldStuff();
          if (!destroyed) {
            regenerateBackground(false);
          }
        }
        return true;
      });
    }

    /// <summary>
    /// The integer Random.Range excludes its upper bound, so the next event part comes after 5 to
    /// 10 picks.
    /// </summary>
    void calculateNextEventCounter() {
      nextEventCounter = UnityEngine.Random.Range(5, 11);
    }
    int nextEventCounter;

    public void Start() {
      if (level.isTestMode) {
        PlayScreen.onPlayScreenInitialized(_ => {
          var car = PlayScreen.carInstance.get;

          if (this.levelToTest == -2) this.startPuzzleLevel(car);
          else if (this.levelToTest == -1) this.startEndless(car);
          else this.startLevel(this.levelToTest, car);
        });
      }
    }



    /// <summary>
    /// Walks backward while the car is left of the part's start and forward while it is past the
    /// part's end, stopping at either list end, so a fast car can cross several parts in one frame.
    /// </summary>
    void recalculateCurrent() {
      if (car == null) return;
      var carX = car.body.transform.position.x;
      while (carX < currentDriving.Value.startPos.position.x && currentDriving.Previous != null) {
        currentDriving = currentDriving.Previous;
      }
      while (carX > currentDriving.Value.endPos.position.x && currentDriving.Next != null) {
        currentDriving = currentDriving.Next;
      }
      level.bottomLineZ = currentDriving.Value.startPos.position.y + currentDriving.Value.deathOffset;
    }

    EndlessLevelBackgroundTerrains backgroundTerrains;

    bool destroyOldStuff() {
      // The oldest part stays only while at most 7 parts exist and the current part is the first
      // or second; otherwise one part is removed per call.
      if (activeParts.Count <= 7 && calculateSpawnedPartsBack() <= 2) return false;
      Destroy(activeParts.First.Value.gameObject);
      if (currentDriving == activeParts.First)
        currentDriving = currentDriving.Next;
      activeParts.RemoveFirst();
      return true;
    }

    readonly List<EndlessPartBinding> futureParts = new List<EndlessPartBinding>();
    readonly List<Vector3> pointsForBackgroundGen = new List<Vector3>();

    float currentBlockSpacingSize = 0;

    bool spawnIfNeeded(GameMode gameMode) {
      while (futureParts.Count < 4) {
        prepareNewFuturePart();
      }

      // Spawns only when the track end is less than 200 units ahead of the car or fewer than two
      // parts remain from the current one onward.
      if (lastPos.x >= car.body.position.x + 200 && calculateSpawnedPartsFront() >= 2) return false;
      var futurePart = futureParts[0];
      futureParts.RemoveAt(0);
      prepareNewFuturePart();

      var newPart = Instantiate(futurePart, transform);
      newPart.initRandomlyEnabledElements(gameMode);
      // Places the clone so its startPos lands on lastPos: with the prefab at (0,0), startPos at
      // (-10,2) and lastPos at (100,5), the clone goes to (110,3).
      var newPartPos = futurePart.transform.position - futurePart.startPos.position + lastPos;

      // currentPart counts queued parts, not spawned ones; each matching part gets a gap one step
      // wider than the last, e.g. 2, then 4, then 6 with blockSpacingSize 2, and the shift carries
      // on through lastPos.
      if (increaseBlockSpacingEveryNBlocks != 0 && currentPart % increaseBlockSpacingEveryNBlocks == 0) {
        currentBlockSpacingSize += blockSpacingSize;
        newPartPos.x += currentBlockSpacingSize;
      }
      newPart.transform.position = newPartPos;
      // Clones of the deactivated prefabs start inactive.
      newPart.gameObject.SetActive(true);
      lastPos = newPart.endPos.position;
      activeParts.AddLast(newPart);
      if(backgroundTerrains) backgroundTerrains.setDirty();
      return true;
    }

    int currentPart = 0;

    void prepareNewFuturePart() {
      var newPart = getNextRandomPart();
      currentPart++;
      futureParts.Add(newPart);
      if (pointsForBackgroundGen.Count == 0) {
        pointsForBackgroundGen.Add(Vector3.zero);
      }
      // Extends the outline by the part's own start-to-end offset from the last point, beginning
      // at the origin, keeping only the latest 10 points.
      pointsForBackgroundGen.Add(pointsForBackgroundGen.Last() + newPart.endPos.position - newPart.startPos.position);
      if (pointsForBackgroundGen.Count > 10) {
        pointsForBackgroundGen.RemoveAt(0);
      }
    }

    readonly List<EndlessPartBinding> recentlyUsedParts = new List<EndlessPartBinding>();
    readonly int recentlyUsedCount = 5;

    /// <summary>
    /// Starts at a random index and steps forward cyclically to the first part not among the last
    /// five picks; if every candidate is recent, the loop wraps back to the random pick. The
    /// history is shared by both part lists.
    /// </summary>
    Option<EndlessPartBinding> getNextNonRepeatingRandomPart(IList<EndlessPartBinding> partList) {
      foreach (var firstIdx in partList.randomIndex()) {
        var nextPart = partList[firstIdx];
        for (int i = 1; i <= partList.Count; i++) {
          if (!recentlyUsedParts.Contains(nextPart)) break;
          var realIdx = (firstIdx + i) % partList.Count;
          nextPart = partList[realIdx];
        }
        if (recentlyUsedParts.Count >= recentlyUsedCount) recentlyUsedParts.RemoveAt(0);
        recentlyUsedParts.Add(nextPart);
        return nextPart.some();
      }
      return Option<EndlessPartBinding>.None;
    }

    EndlessPartBinding getNextRandomPart() {
      nextEventCounter--;
      // Falls back to normal parts when partsWithEvents is empty.
      if (nextEventCounter <= 0) {
        calculateNextEventCounter();
        if (partsWithEvents.Length > 0)
          return getNextNonRepeatingRandomPart(partsWithEvents).get;
      }
      return getNextNonRepeatingRandomPart(parts).get;
    }

    bool regenerateBackground(bool force) {
      if (backgroundTerrains)
        return backgroundTerrains.regenerateBackgrounds(pointsForBackgroundGen, car.body.position, force);
      return false;
    }
    
    /// <summary>
    /// Counts currentDriving and every node after it: a second-to-last current part gives 2, a null
    /// one 0.
    /// </summary>
    int calculateSpawnedPartsFront() {
      var cursor = currentDriving;
      var spawnedParts = 0;
      while (cursor != null) {
        cursor = cursor.Next;
        ++spawnedParts;
      }
      return spawnedParts;
    }

    int calculateSpawnedPartsBack() {
      var cursor = currentDriving;
      var spawnedParts = 0;
      while (cursor != null) {
        cursor = cursor.Previous;
        ++spawnedParts;
      }
      return spawnedParts;
    }

    // Enables parts for given level. 
    void enablePartsForLevel(LevelFromParts level) {
      foreach (var part in level.parts) {
        part.gameObject.SetActive(true);
      }
    }
  }
}
