/*
 * Carries two baked strings, publisherId and secret, both fixed by the constructor and read-only
 * afterwards.
 */
namespace com.beltelor.LORVARELGame.data_monetization.skydeo {
  public struct SkydeoBakedData {
    public readonly string publisherId, secret;

    public SkydeoBakedData(string publisherId, string secret) {
      this.publisherId = publisherId;
      this.secret = secret;
    }
  }
}
