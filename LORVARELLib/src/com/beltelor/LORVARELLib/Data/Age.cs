using System;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Data {
  /// <summary>A person's age in whole years.</summary>
  public readonly struct Age {
    public readonly uint years;

    public Age(uint years) { this.years = years; }

    public static explicit operator uint(Age age) => age.years;

    /// <summary>
    /// Full years from dateOfBirth to now (a birthday later this year does not count yet); a
    /// birth date after now is an error.
    /// </summary>
    public static Either<string, Age> calculate(DateTime dateOfBirth, DateTime now) {
      if (dateOfBirth > now)
        return new Either<string, Age>($"Date of birth {dateOfBirth} is after {now}");
      var years = now.Year - dateOfBirth.Year;
      if (now.Month < dateOfBirth.Month || (now.Month == dateOfBirth.Month && now.Day < dateOfBirth.Day))
        years--;
      return new Either<string, Age>(new Age((uint) years));
    }

    public override string ToString() => $"{nameof(Age)}({years})";
  }
}
