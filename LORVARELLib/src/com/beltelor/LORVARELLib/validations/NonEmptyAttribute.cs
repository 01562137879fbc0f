using System;

namespace com.beltelor.LORVARELLib.validations {
  /// <summary>Marks a serialized collection that the inspector must not leave empty.</summary>
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class NonEmptyAttribute : Attribute {}
}
