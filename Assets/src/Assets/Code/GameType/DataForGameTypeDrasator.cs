/*
 * Extends the base game-type data with a start-screen background, a fuel-refill consumable
 * purchase, missions and an animation prefab, and adds that purchase to the purchases the base
 * type lists.
 */
using System.Collections.Generic;
using Assets.Code.Cars;
using Assets.Code.Endless;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Extensions;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.GameType {
    public class DataForGameTypeDrasator : DataForGameTypeFKR {
        [SerializeField] [NotNull] GameObject _startScreenBackground;
        public GameObject startScreenBackground => _startScreenBackground;
        public ConsumableIAP refillFuel;
        public PlayerMissions playerMissions;
        public GummyBearAnims drasatorAnimsPrefab;

        public override IEnumerable<UnvalidatedIAP> allIAPs() {
            // The local shadows the field on purpose: the ID is "DataForGameTypeDrasator.refillFuel",
            // and this.refillFuel reads the field.
            var refillFuel = new UnvalidatedIAP($"{nameof(DataForGameTypeDrasator)}.{nameof(DataForGameTypeDrasator.refillFuel)}", this.refillFuel);
            // The refill purchase comes after every base entry, so any caller reading allIAPs gets
            // the base purchases first.
            return base.allIAPs().Concat(refillFuel);
        }
    }
}
