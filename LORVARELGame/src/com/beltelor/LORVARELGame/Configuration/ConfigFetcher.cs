using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Configuration {
  /// <summary>
  /// Fetches text over HTTP. The request runs on its own; the future completes on the engine's
  /// thread, on the first frame that sees the request finished, so no frame waits for it.
  /// </summary>
  public static class ConfigFetcher {
    /// <summary>
    /// A config address (url) and the address really fetched, which adds the app's context as
    /// query parameters. Caches are matched on url alone.
    /// </summary>
    public struct UrlWithContext : IEquatable<UrlWithContext> {
      public readonly Url url;
      public readonly Url urlWithContext;

      public UrlWithContext(Url url, Url urlWithContext) {
        this.url = url;
        this.urlWithContext = urlWithContext;
      }

      public bool Equals(UrlWithContext other) => url.Equals(other.url) && urlWithContext.Equals(other.urlWithContext);
      public override bool Equals(object obj) => obj is UrlWithContext && Equals((UrlWithContext) obj);
      public override int GetHashCode() { unchecked { return (url.GetHashCode() * 397) ^ urlWithContext.GetHashCode(); } }

      public override string ToString() =>
        $"{nameof(UrlWithContext)}[{nameof(url)}: {url.url}, {nameof(urlWithContext)}: {urlWithContext.url}]";

      public static readonly ISerializedRW<UrlWithContext> serializedRW = SerializedRW.map(
        SerializedRW.str.and(SerializedRW.str),
        t => F.some(new UrlWithContext(new Url(t._1), new Url(t._2))),
        u => F.t(u.url.url, u.urlWithContext.url)
      );
    }

    static readonly HttpClient client = new HttpClient();

    /// <summary>
    /// GETs the address; the body on a success status, otherwise an error saying what went wrong,
    /// also when no answer came within the timeout.
    /// </summary>
    public static Future<Try<string>> fetch(Url url, Duration timeout) {
      var task = get(url.url, TimeSpan.FromMilliseconds(timeout.millis));
      return Future.a<Try<string>>(p => ASync.EveryFrame(() => {
        if (!task.IsCompleted) return true;
        p.complete(task.Result);
        return false;
      }));
    }

    static async Task<Try<string>> get(string url, TimeSpan timeout) {
      using (var cts = new CancellationTokenSource(timeout)) {
        try {
          using (var response = await client.GetAsync(url, cts.Token).ConfigureAwait(false)) {
            var body = await response.Content.ReadAsStringAsync(cts.Token).ConfigureAwait(false);
            return response.IsSuccessStatusCode
              ? new Try<string>(body)
              : new Try<string>(new HttpRequestException(
                $"GET {url}: HTTP {(int) response.StatusCode} {response.ReasonPhrase}"
              ));
          }
        }
        catch (OperationCanceledException) {
          return new Try<string>(new TimeoutException($"GET {url}: no answer within {timeout.TotalSeconds}s"));
        }
        catch (Exception e) {
          return new Try<string>(new HttpRequestException($"GET {url}: {e.Message}", e));
        }
      }
    }
  }
}
