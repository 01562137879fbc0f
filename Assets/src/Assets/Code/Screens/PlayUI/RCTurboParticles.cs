/*
 * Caches the emission modules of the listed particle systems and switches them all on or off
 * together, starting off.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public class RCTurboParticles : MonoBehaviour, IMB_Awake {
    [SerializeField] private ParticleSystem[] particles;
    private ParticleSystem.EmissionModule[] emissions;

    public void Awake() {
      emissions = particles.map(p => p.emission);
      setEmission(false);
    }

    public void setEmission(bool enabled) {
      // Setting enabled on the stored struct copies still changes the particle systems.
      for (var i = 0; i < emissions.Length; i++) emissions[i].enabled = enabled;
    }
  }
}
