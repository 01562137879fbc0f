/*
 * Stores birth date and gender, and works out the age once, when the value is created.
 */
using System;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Init {
  public struct AgeGateData {
    public readonly DateTime dateOfBirth;
    public readonly Gender gender;
    public readonly Age age;

    public AgeGateData(DateTime dateOfBirth, Gender gender) {
      this.dateOfBirth = dateOfBirth;
      this.gender = gender;
      // Age is measured against the local current time; if Age.calculate gives no right value, age
      // falls back to zero.
      age = Age.calculate(dateOfBirth, DateTime.Now).rightValue
        .getOrElse(new Age(0u));
    }
  }
}
