/**
 * This file is auto-generated, do not edit by hand.
 * 
 * Tag generator version: 1.1.1-Unity5
 **/

using System.Collections.ObjectModel;
using System.Collections.Generic;
using TypeSafe;

///<summary>
///Automatically generated class with all the Unity project's scenes in the build settings.
///Supports Unity 4.
///</summary>
public sealed class SRScenes {
  const string _tsInternal = "1.1.1-Unity5";

  public static Scene Loader { get { return __all[0]; } }
  public static Scene Main { get { return __all[1]; } }

  private static IList<Scene> __all = new ReadOnlyCollection<Scene>(new Scene[] {
			new Scene("Loader", 0),
			new Scene("Main", 1),
			});
  private SRScenes() { }

  public static IList<Scene> All { get { return __all; } }
}
