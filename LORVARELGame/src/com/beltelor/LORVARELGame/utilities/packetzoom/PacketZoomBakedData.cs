namespace com.beltelor.LORVARELGame.utilities.packetzoom {
  /// <summary>PacketZoom's part is off in this build (Parts.packetzoom), so no data is baked.</summary>
  public struct PacketZoomBakedData {}
}
