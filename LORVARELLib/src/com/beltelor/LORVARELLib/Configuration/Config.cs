using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.Json;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Configuration {
  /// <summary>
  /// Typed reading of JSON configuration. A Parser turns the JSON node at a path into a value or
  /// an error; a missing key reaches the parser as an undefined node, which only opt accepts.
  /// </summary>
  public static class Config {
    public delegate Either<ConfigError, A> Parser<A>(ConfigPath path, JsonElement node);

    /// <summary>Where in the document a node is, e.g. "promo-pics[0].main".</summary>
    public readonly struct ConfigPath {
      public readonly string path;
      public ConfigPath(string path) { this.path = path; }
      public ConfigPath key(string key) => new ConfigPath(string.IsNullOrEmpty(path) ? key : $"{path}.{key}");
      public ConfigPath index(int idx) => new ConfigPath($"{path}[{idx}]");
      public override string ToString() => string.IsNullOrEmpty(path) ? "<root>" : path;
    }

    public sealed class ConfigError {
      public readonly ConfigPath path;
      public readonly string message;

      public ConfigError(ConfigPath path, string message) {
        this.path = path;
        this.message = message;
      }

      public override string ToString() => $"Config error at {path}: {message}";
    }

    /// <summary>Thrown by the IConfig getters; flatMapTry turns it back into an error.</summary>
    public class ConfigFetchException : Exception {
      public readonly ConfigError error;
      public ConfigFetchException(ConfigError error) : base(error.ToString()) { this.error = error; }
    }

    /// <summary>A JSON object whose keys are read with parsers; the getters throw on errors.</summary>
    public interface IConfig {
      string getString(string key);
      A get<A>(string key, Parser<A> parser);
      ImmutableList<A> getList<A>(string key, Parser<A> parser);
    }

    sealed class JsonConfig : IConfig {
      readonly ConfigPath path;
      readonly JsonElement obj;

      public JsonConfig(ConfigPath path, JsonElement obj) {
        this.path = path;
        this.obj = obj;
      }

      JsonElement node(string key) => obj.TryGetProperty(key, out var e) ? e : default;

      public A get<A>(string key, Parser<A> parser) =>
        parser(path.key(key), node(key)).fold(e => throw new ConfigFetchException(e), a => a);

      public string getString(string key) => get(key, stringParser);
      public ImmutableList<A> getList<A>(string key, Parser<A> parser) => get(key, immutableListParser(parser));

      public override string ToString() => $"Config({path})";
    }

    static Either<ConfigError, A> error<A>(ConfigPath path, string message) =>
      new Either<ConfigError, A>(new ConfigError(path, message));

    static string describe(JsonElement node) =>
      node.ValueKind == JsonValueKind.Undefined ? "missing key" : $"unexpected {node.ValueKind}: {node}";

    /// <summary>Parses the JSON text and reads its root with the parser.</summary>
    public static Either<ConfigError, A> parseJson<A>(string json, Parser<A> parser) {
      try {
        using (var doc = JsonDocument.Parse(json)) return parser(new ConfigPath(""), doc.RootElement.Clone());
      }
      catch (JsonException e) {
        return error<A>(new ConfigPath(""), $"invalid JSON: {e.Message}");
      }
    }

    public static readonly Parser<IConfig> configParser = (path, node) =>
      node.ValueKind == JsonValueKind.Object
        ? new Either<ConfigError, IConfig>(new JsonConfig(path, node))
        : error<IConfig>(path, $"expected an object, {describe(node)}");

    /// <summary>Reads the value under key of an object with the parser.</summary>
    public static Parser<A> configPathedParser<A>(string key, Parser<A> parser) =>
      configParser.flatMapTry((_, cfg) => cfg.get(key, parser));

    public static readonly Parser<string> stringParser = (path, node) =>
      node.ValueKind == JsonValueKind.String
        ? new Either<ConfigError, string>(node.GetString())
        : error<string>(path, $"expected a string, {describe(node)}");

    public static readonly Parser<Url> urlParser = stringParser.map((_, s) => new Url(s));

    /// <summary>Like urlParser, but each part between slashes is URI-escaped (spaces become %20...).</summary>
    public static readonly Parser<Url> uriEscapedUrlParser = stringParser.map((_, s) =>
      new Url(string.Join("/", s.Split('/').Select(Uri.EscapeDataString)))
    );

    public static Parser<ImmutableList<A>> immutableListParser<A>(Parser<A> parser) => (path, node) => {
      if (node.ValueKind != JsonValueKind.Array)
        return error<ImmutableList<A>>(path, $"expected an array, {describe(node)}");
      var b = ImmutableList.CreateBuilder<A>();
      var idx = 0;
      foreach (var e in node.EnumerateArray()) {
        var result = parser(path.index(idx), e);
        if (result.isLeft) return new Either<ConfigError, ImmutableList<A>>(result.leftValue.get);
        b.Add(result.rightValue.get);
        idx++;
      }
      return new Either<ConfigError, ImmutableList<A>>(b.ToImmutable());
    };

    /// <summary>None for a missing key or null, else the parsed value.</summary>
    public static Parser<Option<A>> opt<A>(Parser<A> parser) => (path, node) =>
      node.ValueKind == JsonValueKind.Undefined || node.ValueKind == JsonValueKind.Null
        ? new Either<ConfigError, Option<A>>(Option<A>.None)
        : parser(path, node).map(a => a.some());

    /// <summary>A parser that reads nothing and always gives a.</summary>
    public static Parser<A> constantParser<A>(A a) => (path, node) => new Either<ConfigError, A>(a);

    public static Parser<Tpl<A, B>> and<A, B>(this Parser<A> pa, Parser<B> pb) => (path, node) =>
      pa(path, node).fold(
        e => new Either<ConfigError, Tpl<A, B>>(e),
        a => pb(path, node).map(b => F.t(a, b))
      );

    public static Parser<B> map<A, B>(this Parser<A> parser, Fn<ConfigPath, A, B> mapper) => (path, node) =>
      parser(path, node).map(a => mapper(path, a));

    /// <summary>Maps with code that may throw; an exception becomes the parse error.</summary>
    public static Parser<B> flatMapTry<A, B>(this Parser<A> parser, Fn<ConfigPath, A, B> mapper) => (path, node) =>
      parser(path, node).fold(
        e => new Either<ConfigError, B>(e),
        a => {
          try {
            return new Either<ConfigError, B>(mapper(path, a));
          }
          catch (ConfigFetchException e) {
            return new Either<ConfigError, B>(e.error);
          }
          catch (Exception e) {
            return error<B>(path, e.Message);
          }
        }
      );
  }
}
