/*
 * Extends the game type's IAP list with one purchase for each coin pack in currencyModule.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.GameType {
    public class DataForGameTypeFKR : DataForGameType {
        public CurrencyModule currencyModule;

        public override IEnumerable<UnvalidatedIAP> allIAPs() {
            var all = base.allIAPs();
            // Each buyCoins entry gets an id numbered from 1; index 0 becomes
            // DataForGameTypeFKR.buyCoin1, appended after the base IAPs.
            for (var i = 0; i < currencyModule.buyCoins.Count; i++) {
                var iap = currencyModule.buyCoins[i];
                all = all.Concat(new UnvalidatedIAP($"{nameof(DataForGameTypeFKR)}.buyCoin{i+1}", iap));
            }
            return all;
        }
    }
}
