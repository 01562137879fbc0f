// Stand-in for Advanced Inspector (AdvancedInspector attributes): marks that arrange fields in the
// Unity editor's inspector. There is no editor here; each attribute only keeps its values.
using System;

namespace AdvancedInspector {
  public enum HelpType { Info }

  [AttributeUsage(AttributeTargets.Class)]
  public class AdvancedInspectorAttribute : Attribute {
    public readonly bool showScript;

    public AdvancedInspectorAttribute(bool showScript) { this.showScript = showScript; }
  }

  // With a condition, the member is shown only while that member is true (false when inverted).
  public class InspectAttribute : Attribute {
    public readonly string condition;
    public readonly bool inverted;

    public InspectAttribute() { }

    public InspectAttribute(string condition, bool inverted = false) {
      this.condition = condition;
      this.inverted = inverted;
    }
  }

  public class HelpAttribute : Attribute {
    public readonly HelpType type;
    public readonly string message;

    public HelpAttribute(HelpType type, string message) {
      this.type = type;
      this.message = message;
    }
  }

  public class RangeValueAttribute : Attribute {
    public readonly float min, max;

    public RangeValueAttribute(float min, float max) {
      this.min = min;
      this.max = max;
    }
  }

  public class ExpandableAttribute : Attribute {
    public readonly bool expanded, expandable;
    public bool AlwaysExpanded { get; set; }

    public ExpandableAttribute() { }

    public ExpandableAttribute(bool expanded, bool expandable) {
      this.expanded = expanded;
      this.expandable = expandable;
    }
  }

  public class GroupAttribute : Attribute {
    public readonly string name;

    public GroupAttribute(string name) { this.name = name; }
  }

  // Lets the inspector create an instance of a derived type for the field.
  public class CreateDerivedAttribute : Attribute { }
}
