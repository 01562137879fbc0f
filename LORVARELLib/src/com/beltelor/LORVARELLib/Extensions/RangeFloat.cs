using System;

namespace com.beltelor.LORVARELLib.Extensions {
  /// <summary>A min..max range the inspector can fill.</summary>
  [Serializable]
  public struct RangeFloat {
    public float min, max;

    public RangeFloat(float min, float max) {
      this.min = min;
      this.max = max;
    }

    public override string ToString() => $"{nameof(RangeFloat)}({min}..{max})";
  }
}
