using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>
  /// Config texts the game has at hand without fetching, for the game common config and the game
  /// config; when given, they are used instead of the cache while a fetch is not back.
  /// </summary>
  public struct ImmediateConfigsData<A> {
    public readonly Option<A> gameCommon, game;

    public ImmediateConfigsData(Option<A> gameCommon, Option<A> game) {
      this.gameCommon = gameCommon;
      this.game = game;
    }

    public override string ToString() =>
      $"{nameof(ImmediateConfigsData<A>)}[{nameof(gameCommon)}: {gameCommon}, {nameof(game)}: {game}]";
  }

  public struct ImmediateConfigData {
    public readonly string json;

    public ImmediateConfigData(string json) { this.json = json; }

    public override string ToString() => $"{nameof(ImmediateConfigData)}({json})";
  }
}
