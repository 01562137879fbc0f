using UnityEngine;

namespace Assets.Code.Sounds {
  /// <summary>A game type's looping music asset (menu and level background music).</summary>
  [CreateAssetMenu]
  public class ContinuousSoundInfo : SoundInfoBase { }
}
