// Stand-in for the Spine runtime (spine-csharp: Spine.Skeleton, AnimationState, TrackEntry,
// Animation): keeps the skeleton colour and the animation set on each track, and draws nothing.
// There is no skeleton data here, so every animation is zero seconds long; as in Spine, a track
// whose animation is zero long completes on every update while it loops, and once if it does not.
using System.Collections.Generic;

namespace Spine {
  public class Skeleton {
    public float R = 1, G = 1, B = 1, A = 1;
  }

  public class Animation {
    public string Name { get; }

    internal Animation(string name) { Name = name; }
  }

  public class TrackEntry {
    public Animation animation;
    internal bool loop;
    internal int completions;
  }

  public class AnimationState {
    public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

    public event CompleteDelegate Complete;

    readonly List<TrackEntry> tracks = new List<TrackEntry>();

    public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

    public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
      while (tracks.Count <= trackIndex) tracks.Add(null);
      return tracks[trackIndex] = new TrackEntry { animation = new Animation(animationName), loop = loop };
    }

    // Moves the tracks on by delta seconds. Every animation is zero long, so a looping track
    // completes on every update that moves it, and one that does not loop completes once.
    public void Update(float delta) {
      if (delta <= 0) return;
      for (var i = 0; i < tracks.Count; i++) {
        var e = tracks[i];
        if (e == null || !e.loop && e.completions > 0) continue;
        e.completions++;
        Complete?.Invoke(this, i, e.completions);
      }
    }
  }
}
