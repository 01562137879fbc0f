/**
 * This file is auto-generated, do not edit by hand.
 * 
 * Tag generator version: 1.1.1-Unity5
 **/

using System.Collections.ObjectModel;
using System.Collections.Generic;
using TypeSafe;

///<summary>An automatically generated bitmask. Supports Unity 4.</summary>
public sealed class SRLayerMask {
  const string _tsInternal = "1.1.1-Unity5";

  public const int All = 2147483647;
  public const int None = 0;
  public const int Default = 1;
  public const int TransparentFX = 2;
  public const int Ignore_Raycast = 4;
  public const int Water = 16;
  public const int UI = 32;
  public const int Wheel = 256;
  public const int Body = 512;
  public const int Menu = 1024;
  public const int Bridge = 2048;
  public const int Cargo = 4096;
  public const int Floater = 8192;
  public const int Biker = 16384;
  public const int Biker_Cage = 32768;
  public const int Enemy = 65536;
  public const int Enemy_Wheel = 131072;
  public const int Terrain = 262144;
  public const int Background = 524288;
  public const int Coin = 1048576;
  public const int Prop = 2097152;
  public const int Obstacle_for_enemy = 4194304;
  public const int Chhota_event = 8388608;
  public const int Floater_MP = 16777216;

  private SRLayerMask() { }
}

///<summary>
///Automatically generated class with all the Unity project's layers.
///Supports Unity 4.
///</summary>
public sealed class SRLayers {
  const string _tsInternal = "1.1.1-Unity5";

  public static Layer Default { get { return __all[0]; } }
  public static Layer TransparentFX { get { return __all[1]; } }
  public static Layer Ignore_Raycast { get { return __all[2]; } }
  public static Layer Water { get { return __all[3]; } }
  public static Layer UI { get { return __all[4]; } }
  public static Layer Wheel { get { return __all[5]; } }
  public static Layer Body { get { return __all[6]; } }
  public static Layer Menu { get { return __all[7]; } }
  public static Layer Bridge { get { return __all[8]; } }
  public static Layer Cargo { get { return __all[9]; } }
  public static Layer Floater { get { return __all[10]; } }
  public static Layer Biker { get { return __all[11]; } }
  public static Layer Biker_Cage { get { return __all[12]; } }
  public static Layer Enemy { get { return __all[13]; } }
  public static Layer Enemy_Wheel { get { return __all[14]; } }
  public static Layer Terrain { get { return __all[15]; } }
  public static Layer Background { get { return __all[16]; } }
  public static Layer Coin { get { return __all[17]; } }
  public static Layer Prop { get { return __all[18]; } }
  public static Layer Obstacle_for_enemy { get { return __all[19]; } }
  public static Layer Chhota_event { get { return __all[20]; } }
  public static Layer Floater_MP { get { return __all[21]; } }

  private static IList<Layer> __all = new ReadOnlyCollection<Layer>(new Layer[] {
			new Layer("Default", 0),
			new Layer("TransparentFX", 1),
			new Layer("Ignore Raycast", 2),
			new Layer("Water", 4),
			new Layer("UI", 5),
			new Layer("Wheel", 8),
			new Layer("Body", 9),
			new Layer("Menu", 10),
			new Layer("Bridge", 11),
			new Layer("Cargo", 12),
			new Layer("Floater", 13),
			new Layer("Biker", 14),
			new Layer("Biker Cage", 15),
			new Layer("Enemy", 16),
			new Layer("Enemy Wheel", 17),
			new Layer("Terrain", 18),
			new Layer("Background", 19),
			new Layer("Coin", 20),
			new Layer("Prop", 21),
			new Layer("Obstacle for enemy", 22),
			new Layer("Chhota event", 23),
			new Layer("Floater MP", 24),
			});
  private SRLayers() { }

  public static IList<Layer> All { get { return __all; } }
}
