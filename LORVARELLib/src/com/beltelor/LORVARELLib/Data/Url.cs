/*
 * Wraps address text with ordinal text equality; + joins the two texts as they are.
 */
using System;

namespace com.beltelor.LORVARELLib.Data {
  /// <summary>An address, kept as its text; `a + b` appends b's text to a's.</summary>
  public readonly struct Url : IEquatable<Url> {
    public readonly string url;

    public Url(string url) { this.url = url; }

    /// <summary>
    /// No separator is added: Url("a/") + Url("b") gives "a/b", but Url("a") + Url("b") gives "ab".
    /// </summary>
    public static Url operator +(Url a, Url b) => new Url(a.url + b.url);

    public bool Equals(Url other) => string.Equals(url, other.url);
    public override bool Equals(object obj) => obj is Url u && Equals(u);
    /// <summary>
    /// A default Url has null text, which hashes to 0 and equals only another null-text Url.
    /// </summary>
    public override int GetHashCode() => url != null ? url.GetHashCode() : 0;
    public static bool operator ==(Url a, Url b) => a.Equals(b);
    public static bool operator !=(Url a, Url b) => !a.Equals(b);

    public override string ToString() => $"{nameof(Url)}({url})";
  }
}
