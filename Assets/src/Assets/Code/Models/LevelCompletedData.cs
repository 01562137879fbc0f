namespace Assets.Code.Models {
  /// <summary>Outcome of one race: won or lost, the coins collected and the stars earned (0–3).</summary>
  public class LevelCompletedData {
    public readonly bool won;
    public readonly int coins;
    public readonly int stars;

    public LevelCompletedData(bool won, int coins, int stars = 0) {
      this.won = won;
      this.coins = coins;
      this.stars = stars;
    }

    public override string ToString() => $"{nameof(LevelCompletedData)}[won: {won}, coins: {coins}, stars: {stars}]";
  }

  /// <summary>Extra result of a timed (advanced) race.</summary>
  public class AdvancedLevelResult {
    public readonly int stars;
    public readonly float time;

    public AdvancedLevelResult(int stars, float time) {
      this.stars = stars;
      this.time = time;
    }
  }
}
