using System;
using System.Collections.Immutable;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Endless {
  public enum MissionType { None, CompleteLevel, CompleteHighestLevel }

  /// <summary>
  /// The mission funnel: missions are given one after another, ChhotaPrefs counting how many were
  /// completed. A CompleteLevel mission already won in its world is passed over.
  /// </summary>
  [Serializable]
  public class PlayerMissions {
    /// <summary>A level of a world; world numbers start at 1.</summary>
    public struct WorldLevelId : IEquatable<WorldLevelId> {
      public readonly uint world;
      public readonly LevelId levelId;

      public WorldLevelId(uint world, LevelId levelId) {
        this.world = world;
        this.levelId = levelId;
      }

      public bool Equals(WorldLevelId other) => world == other.world && levelId == other.levelId;
      public override bool Equals(object obj) => obj is WorldLevelId && Equals((WorldLevelId) obj);
      public override int GetHashCode() => (int) world * 397 ^ levelId.value;

      public override string ToString() => $"{world}-{levelId.value + 1}";
    }

    [Serializable]
    public class Mission {
      public MissionType type;
      public string description;
      /// <summary>World and level numbers (from 1) of a CompleteLevel mission.</summary>
      public int world, level;
      public uint reward;
    }

    public Mission[] missions = new Mission[0];

    public Option<MissionDataWithDesc> currentMission(WorldLevelId highest, ImmutableArray<WorldModel> wModels) {
      for (var i = ChhotaPrefs.instance.missionFunnelMissionsCompleted.value; i < missions.Length; i++) {
        var m = missions[i];
        if (m.type == MissionType.CompleteLevel) {
          var done = m.world >= 1 && m.world <= wModels.Length &&
                     wModels[m.world - 1].levelsCompleted.value >= m.level;
          if (done) continue;
          var level = new WorldLevelId((uint) m.world, new LevelId(m.level - 1));
          return F.some(new MissionDataWithDesc(new MissionData(m.type, F.some(level), m.reward), m.description));
        }
        return F.some(new MissionDataWithDesc(new MissionData(m.type, F.none<WorldLevelId>(), m.reward), m.description));
      }
      return F.none<MissionDataWithDesc>();
    }
  }

  public class MissionData {
    public static readonly MissionData none = new MissionData(MissionType.None, F.none<PlayerMissions.WorldLevelId>(), 0);

    public readonly MissionType type;
    public readonly Option<PlayerMissions.WorldLevelId> missionLevel;
    public readonly uint reward;
    public readonly bool completed;

    public MissionData(
      MissionType type, Option<PlayerMissions.WorldLevelId> missionLevel, uint reward, bool completed = false
    ) {
      this.type = type;
      this.missionLevel = missionLevel;
      this.reward = reward;
      this.completed = completed;
    }

    /// <summary>The current mission (or none) with whether the race completed it, for analytics.</summary>
    public static MissionData fromMissionData(Option<MissionDataWithDesc> mission, bool completed) =>
      mission.fold(none, m => new MissionData(m.data.type, m.data.missionLevel, m.data.reward, completed));

    public override string ToString() =>
      $"{nameof(MissionData)}[{type}, level: {missionLevel}, reward: {reward}, completed: {completed}]";
  }

  public class MissionDataWithDesc {
    public readonly MissionData data;
    public readonly string description;

    public MissionDataWithDesc(MissionData data, string description) {
      this.data = data;
      this.description = description;
    }

    /// <summary>
    /// A level mission is for its level; a highest-level mission for the highest level. matches
    /// tells whether a level is the one asked about.
    /// </summary>
    bool isMissionFor(Fn<PlayerMissions.WorldLevelId, bool> matches, PlayerMissions.WorldLevelId highestLevel) =>
      data.missionLevel.fold(data.type == MissionType.CompleteHighestLevel && matches(highestLevel), matches);

    public bool isMissionForWorld(uint world, PlayerMissions.WorldLevelId highestLevel) =>
      isMissionFor(l => l.world == world, highestLevel);

    public bool isMissionForLevel(PlayerMissions.WorldLevelId level, PlayerMissions.WorldLevelId highestLevel) =>
      isMissionFor(level.Equals, highestLevel);
  }
}
