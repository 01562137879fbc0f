/*
 * Carries one string, appKey, fixed by the constructor and never changed after.
 */
namespace com.beltelor.LORVARELGame.data_monetization.one_audience {
  public struct OneAudienceBakedData {
    public readonly string appKey;
    public OneAudienceBakedData(string appKey) { this.appKey = appKey; }
  }
}
