/*
 * Builds the models in dependency order. Car models come from the game data, world models from the
 * game data plus those car models, and boost models from the worlds. The car and world steps are
 * each timed in their own scope, named after their field.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens.PlayUI.DrasatorPlayUI;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Utilities;

namespace Assets.Code.Init {
  /// <summary>The game's models built from the game data: cars, worlds (in order) and boosts.</summary>
  public class ModelsInitPart {
    public readonly ImmutableArray<CarsSkinModel> cModels;
    public readonly ImmutableArray<WorldModel> wModels;
    public readonly Dictionary<BoostType, ChhotaBoostModel> boostModels;

    public ModelsInitPart(
      DataForGameType gameData, Option<IAPStateProvider> iab, LORVARELAnalytics analytics, ITiming timing
    ) {
      timing.openScope(nameof(cModels));
      cModels = CarsSkinModel.createAll(gameData);
      timing.closeScope();
      timing.openScope(nameof(wModels));
      // This step needs cModels, so it must come after the car models are built.
      wModels = WorldModel.createAll(gameData, cModels);
      timing.closeScope();
      boostModels = ChhotaBoostModel.createAll(wModels);
    }
  }
}
