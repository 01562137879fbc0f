// Stand-in for Advanced Inspector (AdvancedInspector attributes): marks that arrange fields in the
// Unity editor's inspector. There is no editor here; markers only, nothing reads them.
using System;

namespace AdvancedInspector {
  public enum HelpType { Info }

  [AttributeUsage(AttributeTargets.Class)]
  public class AdvancedInspectorAttribute : Attribute {
    public AdvancedInspectorAttribute(bool showScript) { }
  }

  // With a condition, the member is shown only while that member is true (false when inverted).
  public class InspectAttribute : Attribute {
    public InspectAttribute() { }

    public InspectAttribute(string condition, bool inverted = false) { }
  }

  public class HelpAttribute : Attribute {
    public HelpAttribute(HelpType type, string message) { }
  }

  public class RangeValueAttribute : Attribute {
    public RangeValueAttribute(float min, float max) { }
  }

  public class ExpandableAttribute : Attribute {
    public bool AlwaysExpanded { get; set; }

    public ExpandableAttribute() { }

    public ExpandableAttribute(bool expanded, bool expandable) { }
  }

  public class GroupAttribute : Attribute {
    public GroupAttribute(string name) { }
  }

  // Lets the inspector create an instance of a derived type for the field.
  public class CreateDerivedAttribute : Attribute { }
}
