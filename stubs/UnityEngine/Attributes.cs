// Stand-in for the Unity engine's editor and serialization attributes (UnityEngine,
// UnityEngine.Serialization): markers only; nothing reads them.
using System;

namespace UnityEngine {
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class SerializeField : Attribute { }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class RangeAttribute : Attribute {
    /// <summary>
    /// The bounds are dropped here, unlike Unity, whose RangeAttribute keeps them in public min and
    /// max fields.
    /// </summary>
    public RangeAttribute(float min, float max) { }
  }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class HeaderAttribute : Attribute {
    public HeaderAttribute(string header) { }
  }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class TooltipAttribute : Attribute {
    public TooltipAttribute(string tooltip) { }
  }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class RequireComponent : Attribute {
    public RequireComponent(Type requiredComponent) { }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class AddComponentMenu : Attribute {
    public AddComponentMenu(string menuName) { }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CreateAssetMenuAttribute : Attribute {
    public string menuName { get; set; }
  }
}

namespace UnityEngine.Serialization {
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
  public sealed class FormerlySerializedAsAttribute : Attribute {
    public FormerlySerializedAsAttribute(string oldName) { }
  }
}
