// Stand-in for the Unity engine (UnityEngine.Time): frame time advanced by EngineHost.step; scaled
// by timeScale (time, deltaTime) and unscaled (unscaledTime, unscaledDeltaTime,
// realtimeSinceStartup, which counts the stepped time, not the wall clock). Inside FixedUpdate,
// time and deltaTime are the fixed step's, as in the engine.

namespace UnityEngine {
  public static class Time {
    static double scaledTime, fixedTime, unscaled;
    static float frameDelta, frameUnscaledDelta;
    static bool inFixedStep;

    internal static int frameCount, fixedStepCount;

    public static float timeScale = 1;
    public static float fixedDeltaTime = 0.02f;

    public static float time => (float) (inFixedStep ? fixedTime : scaledTime);
    public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
    public static float unscaledTime => (float) unscaled;
    public static float unscaledDeltaTime => frameUnscaledDelta;
    public static float realtimeSinceStartup => (float) unscaled;

    internal static void beginFrame(float deltaSeconds) {
      frameCount++;
      frameUnscaledDelta = deltaSeconds;
      frameDelta = deltaSeconds * timeScale;
      unscaled += deltaSeconds;
      scaledTime += frameDelta;
    }

    // Starts the next fixed step if the fixed clock is behind the frame's time; false ends the
    // fixed steps of this frame.
    internal static bool beginFixedStep() {
      inFixedStep = fixedTime + fixedDeltaTime <= scaledTime;
      if (!inFixedStep) return false;
      fixedTime += fixedDeltaTime;
      fixedStepCount++;
      return true;
    }
  }
}
