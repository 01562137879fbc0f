/*
 * Defines value types that identify and carry fetched configuration: a string version, an int
 * sub-version, the fetched JSON paired with its source URL, and that pair bundled with a version
 * and optional geocoding. Several of them expose a static serializedRW built with
 * SerializedRW.map, so they can be written to bytes and read back; the bundled type's serializer
 * nests those of its parts. Fetch-info structs group a config parser with candidate URL lists and
 * a timeout. LORVARELCacheOpsBase takes a serializer from its subclass to store and read a cached
 * value in an ICachedBlob, and it clears the blob when a read or deserialization fails.
 */
using System;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.caching;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using JetBrains.Annotations;

namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>
  /// Equality and hashing use only the int, so two instances holding the same number are
  /// interchangeable as dictionary or set keys.
  /// </summary>
  public struct CfgSubVer : IEquatable<CfgSubVer> {
    public readonly int value;
    public CfgSubVer(int value) { this.value = value; }
    public override string ToString() => $"{nameof(CfgSubVer)}({value})";
    public bool Equals(CfgSubVer other) => value == other.value;
    public override bool Equals(object obj) =>
      !ReferenceEquals(null, obj) && (obj is CfgSubVer && Equals((CfgSubVer) obj));
    public override int GetHashCode() => value;
    public static bool operator ==(CfgSubVer left, CfgSubVer right) => left.Equals(right);
    public static bool operator !=(CfgSubVer left, CfgSubVer right) => !left.Equals(right);
  }

  public struct CfgVer : IEquatable<CfgVer> {
    public readonly string value;
    public CfgVer(string value) { this.value = value; }
    public override string ToString() => $"{nameof(CfgVer)}({value})";

    public bool Equals(CfgVer other) => string.Equals(value, other.value);

    public override bool Equals(object obj) =>
      !ReferenceEquals(null, obj) 
      && (obj is CfgVer && Equals((CfgVer) obj));

    /// <summary>
    /// A null value hashes to 0, and string.Equals treats two nulls as equal, so default(CfgVer)
    /// can be compared and hashed without throwing.
    /// </summary>
    public override int GetHashCode() => value != null ? value.GetHashCode() : 0;

    public static bool operator ==(CfgVer left, CfgVer right) => left.Equals(right);
    public static bool operator !=(CfgVer left, CfgVer right) => !(left == right);

    /// <summary>
    /// Stored as a plain string; the read side wraps every string in some, so any stored string
    /// becomes a CfgVer.
    /// </summary>
    public static readonly ISerializedRW<CfgVer> serializedRW = SerializedRW.map(
      SerializedRW.str,
      s => new CfgVer(s).some(),
      cfgVer => cfgVer.value
    );
  }

  public struct ConfigJsonWithURL : IEquatable<ConfigJsonWithURL> {
    public readonly string json;
    public readonly ConfigFetcher.UrlWithContext url;

    public ConfigJsonWithURL(string json, ConfigFetcher.UrlWithContext url) {
      this.json = json;
      this.url = url;
    }

    public override string ToString() => $"{nameof(ConfigJsonWithURL)}[{url}, {nameof(json)}={json}]";

    public bool Equals(ConfigJsonWithURL other) {
      return string.Equals(json, other.json) && url.Equals(other.url);
    }

    public override bool Equals(object obj) {
      return !ReferenceEquals(null, obj) && (obj is ConfigJsonWithURL && Equals((ConfigJsonWithURL) obj));
    }

    public override int GetHashCode() {
      unchecked {
        // Multiplies the json hash by 397 and xors in the url hash; unchecked lets the
        // multiplication wrap on overflow instead of throwing, and a null json contributes 0.
        return ((json != null ? json.GetHashCode() : 0) * 397) ^ url.GetHashCode();
      }
    }

    public static bool operator ==(ConfigJsonWithURL left, ConfigJsonWithURL right) {
      return left.Equals(right);
    }

    public static bool operator !=(ConfigJsonWithURL left, ConfigJsonWithURL right) {
      return !left.Equals(right);
    }

    /// <summary>
    /// Writes the json string followed by the URL's own serialized form; reading yields them as
    /// t._1 and t._2 in that same order.
    /// </summary>
    public static readonly ISerializedRW<ConfigJsonWithURL> serializedRW = SerializedRW.map(
      SerializedRW.str.and(ConfigFetcher.UrlWithContext.serializedRW),
      t => F.some(new ConfigJsonWithURL(t._1, t._2)),
      c => F.t(c.json, c.url)
    );
  }

  public struct ConfigJsonWithURLAndCfgVer : IEquatable<ConfigJsonWithURLAndCfgVer> {
    public readonly ConfigJsonWithURL configJson;
    public readonly CfgVer version;
    public readonly Option<GeocodeResult> ipGeocoding;

    public ConfigJsonWithURLAndCfgVer(
      ConfigJsonWithURL configJson, CfgVer version, Option<GeocodeResult> ipGeocoding
    ) {
      this.configJson = configJson;
      this.version = version;
      this.ipGeocoding = ipGeocoding;
    }

    /// <summary>
    /// ipGeocoding takes no part in equality or hashing, so two values differing only in geocoding
    /// compare equal; ToString leaves it out as well.
    /// </summary>
    public bool Equals(ConfigJsonWithURLAndCfgVer other) {
      return configJson.Equals(other.configJson) && version.Equals(other.version);
    }

    public override bool Equals(object obj) {
      return !ReferenceEquals(null, obj) && (obj is ConfigJsonWithURLAndCfgVer && Equals((ConfigJsonWithURLAndCfgVer) obj));
    }

    public override int GetHashCode() {
      unchecked {
        return (configJson.GetHashCode() * 397) ^ version.GetHashCode();
      }
    }

    public static bool operator ==(ConfigJsonWithURLAndCfgVer left, ConfigJsonWithURLAndCfgVer right) {
      return left.Equals(right);
    }

    public static bool operator !=(ConfigJsonWithURLAndCfgVer left, ConfigJsonWithURLAndCfgVer right) {
      return !left.Equals(right);
    }

    public override string ToString() =>
      $"{nameof(ConfigJsonWithURLAndCfgVer)}[" +
        $"{nameof(version)}={version}, " +
        $"{nameof(configJson)}={configJson}" +
      "]";

    /// <summary>
    /// The layout nests as ((json-with-url, version), optional geocode), which is why reading
    /// unpacks t._1._1, t._1._2 and t._2. Writing builds a flat triple, and unflatten regroups it
    /// into that nested shape. Reordering the parts changes the byte layout, so read would then
    /// fail on blobs stored earlier and delete them.
    /// </summary>
    public static readonly ISerializedRW<ConfigJsonWithURLAndCfgVer> serializedRW = 
      SerializedRW.map(
        ConfigJsonWithURL.serializedRW.and(CfgVer.serializedRW).and(SerializedRW.opt(GeocodeResult.serializedRW)),
        t => F.some(new ConfigJsonWithURLAndCfgVer(t._1._1, t._1._2, t._2)),
        c => F.t(c.configJson, c.version, c.ipGeocoding).unflatten()
      );
  }

  public struct GameConfigFetchInfo<A> {
    public readonly Config.Parser<A> parser;
    public readonly ImmutableArray<string> urls;

    public GameConfigFetchInfo(
      Config.Parser<A> parser, 
      ImmutableArray<string> urls
    ) {
      this.parser = parser;
      this.urls = urls;
    }
  }

  public struct ConfigInfo<A> {
    public readonly CfgVer version;
    public readonly GameConfigFetchInfo<A> game;
    public readonly ImmutableArray<string> lorvarelGame;
    public readonly float fetchTimeoutS;

    public ConfigInfo(
      CfgVer version,
      GameConfigFetchInfo<A> game, 
      ImmutableArray<string> lorvarelGame,
      float fetchTimeoutS
    ) {
      this.version = version;
      this.game = game;
      this.lorvarelGame = lorvarelGame;
      this.fetchTimeoutS = fetchTimeoutS;
    }
  }

  public struct PromoImageUrls {
    public readonly Url main;
    public readonly Url thumbnail;

    public PromoImageUrls(Url main, Url thumbnail) {
      this.main = main;
      this.thumbnail = thumbnail;
    }

    /// <summary>
    /// Reads the "main" and "thumb" keys as URI-escaped URLs and appends each to baseUrl with Url's
    /// + operator. Both keys must parse, because the two parsers are combined with and.
    /// </summary>
    public static Config.Parser<PromoImageUrls> parser(Url baseUrl) =>
      Config.configPathedParser("main", Config.uriEscapedUrlParser)
        .and(Config.configPathedParser("thumb", Config.uriEscapedUrlParser))
        .map((path, t) => new PromoImageUrls(
          baseUrl + t._1, baseUrl + t._2
        ));
  }

  /// <summary>
  /// Subclasses supply only serializedRW, which store and read use to turn values into bytes and
  /// back.
  /// </summary>
  public abstract class LORVARELCacheOpsBase<A> {
    public abstract ISerializedRW<A> serializedRW { get; }

    /// <summary>
    /// On a write failure a warning is logged only when the error is an IOException whose message
    /// lacks "Disk full."; other exception types and disk-full errors are passed over silently.
    /// </summary>
    public void store([NotNull] ICachedBlob<byte[]> blob, A cfgSrc, ILog log) {
      blob.store(serializedRW.serialize(cfgSrc).toArray()).voidFold(
        _ => { if (log.isInfo()) log.info($"Fetched config cached to {blob}"); },
        e => {
          var ioe = F.opt(e as System.IO.IOException);
          if (
            ioe.exists(_e => !_e.Message.Contains("Disk full.")) &&
            log.isWarn()
          ) log.warn($"Can't cache fetched config to {blob}: {e}");
        }
      );
    }

    /// <summary>
    /// The foreach body runs only if the blob yields a read attempt; otherwise none is returned. A
    /// failed read and a failed deserialization both become a Left message, which is logged before
    /// the blob is deleted and none is returned. Deserialization starts at offset 0 and keeps only
    /// the decoded value.
    /// </summary>
    public Option<A> read([NotNull] ICachedBlob<byte[]> blob, ILog log) {
      foreach (var tryBytes in blob.read()) {
        var result = tryBytes.toEither.map(
          e => $"Reading file failed: {e}",
          r => serializedRW.deserialize(r, 0)
                .map(a => a.value)
                .toRight($"Can't deserialize {r} as {typeof(A)}")
        ).flatten();
        // Runs only on the failure branch, so a good cache is never erased.
        foreach (var t in result.leftValue) {
          if (log.isInfo()) log.info($"Reading cached config from {blob} failed, will erase. Error was: {t}");
          delete(blob, log);
        }
        return result.rightValue;
      }
      return F.none<A>();
    }

    /// <summary>
    /// A failure to clear the blob is only logged at info level; it is not retried and is not
    /// reported to the caller.
    /// </summary>
    public void delete([NotNull] ICachedBlob blob, ILog log) {
      foreach (var e in blob.clear().exception) {
        if (log.isInfo()) log.info($"Deleting corrupt cached config from {blob} failed. Error was: {e}");
      }
    }
  }
}
