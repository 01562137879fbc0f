// Stand-in for the Unity engine (UnityEngine.ParticleSystem): keeps the values code sets and
// whether it plays; emits nothing.
namespace UnityEngine {
  public class ParticleSystem : Component {
    public float startSpeed;
    public bool isPlaying { get; private set; }
    bool emissionEnabled = true;
    MinMaxCurve emissionRate;

    public void Play() => isPlaying = true;

    // As the engine's, the module is a handle: setting through a copy changes this system.
    public EmissionModule emission => new EmissionModule(this);

    public struct EmissionModule {
      readonly ParticleSystem system;

      internal EmissionModule(ParticleSystem system) { this.system = system; }

      public bool enabled {
        get => system.emissionEnabled;
        set => system.emissionEnabled = value;
      }

      public MinMaxCurve rate {
        get => system.emissionRate;
        set => system.emissionRate = value;
      }
    }

    public struct MinMaxCurve {
      public float constant;

      public MinMaxCurve(float constant) { this.constant = constant; }
    }
  }
}
