using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>What the ads may know about the player, from the age gate.</summary>
  public struct AdTargetingData {
    public readonly Option<Gender> gender;
    public readonly Option<Age> age;

    public AdTargetingData(Option<Gender> gender, Option<Age> age) {
      this.gender = gender;
      this.age = age;
    }

    public override string ToString() =>
      $"{nameof(AdTargetingData)}[{nameof(gender)}: {gender}, {nameof(age)}: {age}]";
  }
}
