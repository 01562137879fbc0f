/*
 * Holds the address, project id and key pair needed to send crash reports; both structs only carry
 * values and do no parsing or checks.
 */
using System;

namespace com.beltelor.LORVARELLib.Logger.Reporting.SentryAPI {
  public readonly struct ApiKeys {
    public readonly string publicKey, secretKey;

    public ApiKeys(string publicKey, string secretKey) {
      this.publicKey = publicKey;
      this.secretKey = secretKey;
    }

    /// <summary>
    /// The secret key is left out of the text, so logging a DSN or a key pair doesn't print it.
    /// </summary>
    public override string ToString() => $"{nameof(ApiKeys)}({publicKey}, <secret>)";
  }

  /// <summary>Where crash reports go: the store address, project id and keys.</summary>
  public readonly struct DSN {
    public readonly Uri reportingUrl;
    public readonly string projectId;
    public readonly ApiKeys keys;

    public DSN(Uri reportingUrl, string projectId, ApiKeys keys) {
      this.reportingUrl = reportingUrl;
      this.projectId = projectId;
      this.keys = keys;
    }

    public override string ToString() => $"{nameof(DSN)}({reportingUrl}, {projectId}, {keys})";
  }
}
