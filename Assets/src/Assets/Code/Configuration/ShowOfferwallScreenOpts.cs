/*
 * Per-screen offerwall options: a map from ad network to ban mode decides whether a given
 * offerwall may be shown. shouldShowOfferwall looks up the offerwall's network; with no entry it
 * allows showing, otherwise it hides the offerwall when the ban mode matches whether its functions
 * are game-handled (Left) or SDK-handled (Right). Equality compares the map entries in enumeration
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Configuration {
  public struct ShowOfferwallScreenOpts : IEquatable<ShowOfferwallScreenOpts> {
    public readonly Dictionary<AdNetwork, BanMode> bannedAdNetworks;

    public ShowOfferwallScreenOpts(Dictionary<AdNetwork, BanMode> bannedAdNetworks) {
      this.bannedAdNetworks = bannedAdNetworks;
    }

    public bool Equals(ShowOfferwallScreenOpts other) {
      return bannedAdNetworks.SequenceEqual(other.bannedAdNetworks);
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is ShowOfferwallScreenOpts && Equals((ShowOfferwallScreenOpts)obj);
    }

    public override int GetHashCode() {
      return (bannedAdNetworks != null ? bannedAdNetworks.GetHashCode() : 0) * 397;
    }

    public static bool operator ==(ShowOfferwallScreenOpts left, ShowOfferwallScreenOpts right) {
      return left.Equals(right);
    }

    public static bool operator !=(ShowOfferwallScreenOpts left, ShowOfferwallScreenOpts right) {
      return !left.Equals(right);
    }

    public override string ToString() =>
      $"{nameof(ShowOfferwallScreenOpts)}[" +
      $"{nameof(bannedAdNetworks)}: {bannedAdNetworks.mkStringEnum()}]";

    /// <summary>
    /// For example, an entry of GameHandled for the offerwall's network with Left functions
    /// matches, so the result is false.
    /// </summary>
    public bool shouldShowOfferwall(LorvarelOfferwall ow) =>
      bannedAdNetworks.get(ow.network).fold(
        true, _ => !_.matches(ow.fns)
      );

    public enum BanMode { GameHandled, SDKHandled, Both }
  }

  public static class BanModeExts {
    /// <summary>
    /// Both matches either side; GameHandled matches only Left and SDKHandled only Right, so
    /// SDKHandled with a Left value gives false.
    /// </summary>
    public static bool matches(
      this ShowOfferwallScreenOpts.BanMode mode, Either<GameHandledOfferwallFns, SdkHandledOfferwallFns> e
    ) => (
      mode == ShowOfferwallScreenOpts.BanMode.Both ||
      mode == ShowOfferwallScreenOpts.BanMode.GameHandled && e.isLeft ||
      mode == ShowOfferwallScreenOpts.BanMode.SDKHandled && e.isRight
    );
  }
}
