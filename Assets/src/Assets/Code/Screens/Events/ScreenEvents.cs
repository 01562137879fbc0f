/*
 * The events screens push to the controller's stream. The parameterless ones each have a private
 * constructor and one static instance, so listeners can match on the type or compare references.
 * ScreenEventOpenShop, ScreenEventRevive and ScreenEventWorldUnlocked carry a tab, a revive type
 * or a world index, and add that value to their ToString.
 */
namespace Assets.Code.Screens.Events {
  /// <summary>Pushed by screens to the screen controller's event stream; the init parts act on them.</summary>
  public abstract class ScreenEvent {
    /// <summary>
    /// Gives the runtime class name, for example "ScreenEventHomeClicked", so subclasses without an
    /// override log readably.
    /// </summary>
    public override string ToString() => GetType().Name;
  }

  public sealed class ScreenEventBackClicked : ScreenEvent {
    ScreenEventBackClicked() { }
    /// <summary>
    /// This single instance is named once, not instance as in the other events.
    /// </summary>
    public static readonly ScreenEventBackClicked once = new ScreenEventBackClicked();
  }

  public sealed class StartScreenBack : ScreenEvent {
    StartScreenBack() { }
    public static readonly StartScreenBack instance = new StartScreenBack();
  }

  public sealed class ScreenEventCancelRevive : ScreenEvent {
    ScreenEventCancelRevive() { }
    public static readonly ScreenEventCancelRevive instance = new ScreenEventCancelRevive();
  }

  public sealed class ScreenEventHomeClicked : ScreenEvent {
    ScreenEventHomeClicked() { }
    public static readonly ScreenEventHomeClicked instance = new ScreenEventHomeClicked();
  }

  public sealed class ScreenEventNeedMoreCoins : ScreenEvent {
    ScreenEventNeedMoreCoins() { }
    public static readonly ScreenEventNeedMoreCoins instance = new ScreenEventNeedMoreCoins();
  }

  public sealed class ScreenEventNextLevelClicked : ScreenEvent {
    ScreenEventNextLevelClicked() { }
    public static readonly ScreenEventNextLevelClicked instance = new ScreenEventNextLevelClicked();
  }

  public sealed class ScreenEventRestartClicked : ScreenEvent {
    ScreenEventRestartClicked() { }
    public static readonly ScreenEventRestartClicked instance = new ScreenEventRestartClicked();
  }

  public sealed class ScreenEventOpenReviveScreen : ScreenEvent {
    ScreenEventOpenReviveScreen() { }
    public static readonly ScreenEventOpenReviveScreen instance = new ScreenEventOpenReviveScreen();
  }

  public sealed class ScreenEventOpenShop : ScreenEvent {
    public enum Tab { Coins, Energy }
    public readonly Tab tab;
    public ScreenEventOpenShop(Tab tab) { this.tab = tab; }
    /// <summary>
    /// For example, the Energy tab prints as "ScreenEventOpenShop[Energy]".
    /// </summary>
    public override string ToString() => $"{nameof(ScreenEventOpenShop)}[{tab}]";
  }

  public sealed class ScreenEventRevive : ScreenEvent {
    public enum ReviveType { COINS, AD }
    public readonly ReviveType type;
    public ScreenEventRevive(ReviveType type) { this.type = type; }
    public override string ToString() => $"{nameof(ScreenEventRevive)}[{type}]";
  }

  /// <summary>Carries the index of the world that was unlocked.</summary>
  public sealed class ScreenEventWorldUnlocked : ScreenEvent {
    /// <summary>
    /// Stored as given; nothing here checks that the index exists.
    /// </summary>
    public readonly uint world;
    public ScreenEventWorldUnlocked(uint world) { this.world = world; }
    public override string ToString() => $"{nameof(ScreenEventWorldUnlocked)}[{world}]";
  }
}
