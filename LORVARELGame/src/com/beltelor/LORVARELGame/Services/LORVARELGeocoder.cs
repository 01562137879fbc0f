using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame.Services {
  /// <summary>
  /// Finds the country of the device's network address by asking the geocoding server
  /// (LORVARELSettings.geocoderUrl), which answers with JSON holding "countryCode".
  /// </summary>
  public class LORVARELGeocoder {
    public static readonly LORVARELGeocoder instance = new LORVARELGeocoder(LORVARELSettings.geocoderUrl);

    /// <summary>Callers wait much less themselves; a late answer still completes the future.</summary>
    static readonly Duration requestTimeout = Duration.fromSeconds(10);

    static readonly Config.Parser<GeocodeResult> parser =
      Config.configPathedParser("countryCode", Config.stringParser).map((path, code) => new GeocodeResult(code));

    readonly Url url;

    LORVARELGeocoder(Url url) { this.url = url; }

    /// <summary>None when the server can't be reached or its answer can't be read.</summary>
    public Future<Option<GeocodeResult>> geocode() =>
      ConfigFetcher.fetch(url, requestTimeout).map(result => {
        foreach (var e in result.exception) {
          if (Log.d.isInfo()) Log.d.info($"[{nameof(LORVARELGeocoder)}] geocoding failed: {e.Message}");
        }
        return result.value.flatMap(json => {
          var parsed = Config.parseJson(json, parser);
          foreach (var e in parsed.leftValue) {
            if (Log.d.isWarn()) Log.d.warn($"[{nameof(LORVARELGeocoder)}] can't read answer: {e}");
          }
          return parsed.rightValue;
        });
      });
  }
}
