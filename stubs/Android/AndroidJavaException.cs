// Stand-in for the Unity engine's Android Java bridge (UnityEngine.AndroidJavaException): a Java
// exception passed on to C#. No Java runs here, so the stand-in never throws it.
using System;

namespace UnityEngine {
  public sealed class AndroidJavaException : Exception { }
}
