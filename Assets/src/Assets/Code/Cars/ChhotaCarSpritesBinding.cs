using UnityEngine;

namespace Assets.Code.Cars {
  /// <summary>Marks car sprites that carry the rider: where the rider sits and how it drives.</summary>
  public class ChhotaCarSpritesBinding : MonoBehaviour {
    public enum DriveAnimation : byte { CAR, MOTORCYCLE }

    public DriveAnimation driveAnimation = DriveAnimation.CAR;
    public Transform characterPosition;
  }
}
