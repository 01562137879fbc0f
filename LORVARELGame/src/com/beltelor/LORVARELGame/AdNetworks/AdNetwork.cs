using System;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// An ad network, known by its name; two networks with the same name are equal.
  /// </summary>
  public struct AdNetwork : IEquatable<AdNetwork> {
    public readonly string name;

    public AdNetwork(string name) { this.name = name; }

    public bool Equals(AdNetwork other) => string.Equals(name, other.name);
    public override bool Equals(object obj) => obj is AdNetwork && Equals((AdNetwork) obj);
    public override int GetHashCode() => name != null ? name.GetHashCode() : 0;
    public override string ToString() => $"{nameof(AdNetwork)}({name})";
  }
}
