/*
 * Holds a three-part version and prints it with a chosen separator.
 */
namespace com.beltelor.LORVARELLib.Data {
  /// <summary>major.minor.bugfix, written with the given separator.</summary>
  public readonly struct VersionNumber {
    public readonly uint major, minor, bugfix;
    public readonly char separator;

    public VersionNumber(uint major, uint minor, uint bugfix, char separator) {
      this.major = major;
      this.minor = minor;
      this.bugfix = bugfix;
      this.separator = separator;
    }

    /// <summary>
    /// Example: 1, 2, 3 with '.' prints "1.2.3", and with '_' prints "1_2_3".
    /// </summary>
    public override string ToString() => $"{major}{separator}{minor}{separator}{bugfix}";
  }
}
