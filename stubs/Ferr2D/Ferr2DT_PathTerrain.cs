// Stand-in for Ferr2D Terrain (Ferr2DT_PathTerrain, Ferr2D_Path): a terrain along a path of
// vertices with a fill down to fillY. It keeps the path and the values set on it; Build makes no
// mesh, since nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Ferr2D_Path {
  public List<Vector2> pathVerts = new List<Vector2>();
}

public class Ferr2DT_PathTerrain : MonoBehaviour {
  [SerializeField] Ferr2D_Path path = new Ferr2D_Path();
  public float fillY;

  public Ferr2D_Path Path => path;

  public void Build(bool aFullBuild) { }
}
