/**
 * This file is auto-generated, do not edit by hand.
 * 
 * Tag generator version: 1.1.1-Unity5
 **/

using System.Collections.ObjectModel;
using System.Collections.Generic;

///<summary>
///Automatically generated class with all the Unity project's sorting layers.
///Supports Unity 4.
///</summary>
public sealed class SRSortingLayers {
  const string _tsInternal = "1.1.1-Unity5";

  public const string Background = "Background";
  public const string Default = "Default";
  public const string Foreground = "Foreground";

  private static IList<string> __all = new ReadOnlyCollection<string>(new string[] {
			Background,
			Default,
			Foreground,
			});
  private SRSortingLayers() { }

  public static IList<string> All { get { return __all; } }
}
