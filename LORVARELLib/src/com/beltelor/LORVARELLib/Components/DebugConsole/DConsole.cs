using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Components.DebugConsole {
  /// <summary>
  /// The debug console. Code adds its entries from onShow, so they are made fresh each time the
  /// console is shown. An entry's full name is "{registrar}/{name}"; running it gives the text of
  /// what it returns.
  /// </summary>
  public class DConsole {
    public static readonly DConsole instance = new DConsole();

    public event Act<DConsole> onShow;

    readonly List<KeyValuePair<string, Fn<object>>> entries = new List<KeyValuePair<string, Fn<object>>>();

    DConsole() {}

    public DConsoleRegistrar registrarFor(string prefix) => new DConsoleRegistrar(this, prefix);

    internal void add(string fullName, Fn<object> run) => entries.Add(F.kv(fullName, run));

    /// <summary>Drops the entries of the last showing, asks onShow for new ones and lists their full names.</summary>
    public ImmutableList<string> show() {
      entries.Clear();
      onShow?.Invoke(this);
      return entries.Select(e => e.Key).ToImmutableList();
    }

    /// <summary>Runs the entry of the last showing with this full name: none when there is no such entry.</summary>
    public Option<string> run(string fullName) {
      foreach (var entry in entries)
        if (entry.Key == fullName) return F.some(entry.Value()?.ToString() ?? "null");
      return F.none<string>();
    }
  }

  public class DConsoleRegistrar {
    readonly DConsole console;
    readonly string prefix;

    public DConsoleRegistrar(DConsole console, string prefix) {
      this.console = console;
      this.prefix = prefix;
    }

    public void register(string name, Act run) => console.add($"{prefix}/{name}", () => {
      run();
      return F.unit;
    });

    public void register<A>(string name, Fn<A> run) => console.add($"{prefix}/{name}", () => run());
  }
}
