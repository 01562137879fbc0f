using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Analytics.events {
  /// <summary>
  /// An event for the analytics services: its name and its parameters, in the order given.
  /// </summary>
  public abstract class AnalyticsEvent {
    public readonly string name;
    public readonly ImmutableArray<KeyValuePair<string, object>> parameters;

    protected AnalyticsEvent(string name, params KeyValuePair<string, object>[] parameters) {
      this.name = name;
      this.parameters = parameters.ToImmutableArray();
    }

    protected static KeyValuePair<string, object> p(string key, object value) => F.kv(key, value);

    public override string ToString() =>
      $"{name}({string.Join(", ", parameters.Select(kv => $"{kv.Key}={kv.Value}"))})";
  }
}
