/*
 * Pairs a try limit with an enumerator of ad networks. Copies of this struct share that one
 * enumerator and its position.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Functional;

public struct TryDifferentNetworksConfig {
  public readonly int maxTries;
  public readonly IEnumerator<AdNetwork> networks;

  public TryDifferentNetworksConfig(
    int maxTries, IEnumerator<AdNetwork> networks
  ) {
    this.maxTries = maxTries;
    this.networks = networks;
  }
}
