/*
 * Rebuilds Ferr2D path terrains from a list of outline points, each terrain flagged dirty when new
 * track is added and rebuilt on request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Endless {
  public class EndlessLevelBackgroundTerrains : MonoBehaviour, IMB_Awake {
    [SerializeField] Ferr2DT_PathTerrain[] backgroundTerrains;
    [SerializeField] float lastPartOffset = 200;
    [SerializeField] int addedPoints = 2;
    [SerializeField] float fillYOffset = 300;
    bool[] dirty;

    public void Awake() {
      dirty = backgroundTerrains.map(_ => false);
    }

    public void setDirty() {
      for (int i = 0; i < dirty.Length; i++) {
        dirty[i] = true;
      }
    }

    /// <summary>
    /// With force, rebuilds every terrain and returns false; otherwise rebuilds only the first
    /// dirty one and returns true, or false if none were dirty.
    /// </summary>
    public bool regenerateBackgrounds(List<Vector3> points, Vector2 carPos, bool force) {
      for (int i = 0; i < dirty.Length; i++) {
        if (!dirty[i] && !force) continue;
        dirty[i] = false;
        generateBackground(points, carPos, backgroundTerrains[i], lastPartOffset, addedPoints, fillYOffset);
        if (!force) return true;
      }
      return false;
    }

    static void generateBackground(
      List<Vector3> points, Vector2 carPos, Ferr2DT_PathTerrain backgroundTerrain,
      float lastPartOffset, int addedPoints,
      float fillYOffset = 300
    ) {
      if (points.Count < 1) return;
      var verts = backgroundTerrain.Path.pathVerts;
      verts.Clear();

      Action<Vector2> add = vert => {
        if (verts.Count == 0) verts.Add(vert);
        else {
          var prevVert = verts.Last();
          var dist = Vector2.Distance(prevVert, vert);
          var dir = (vert - prevVert).normalized;

          // Splits each segment into ceil(dist/lastPartOffset) equal steps, so a 450-unit gap with
          // offset 200 gets three 150-unit steps; a repeated point gives zero steps and adds
          // nothing.
          var neededVerts = Mathf.CeilToInt(dist / lastPartOffset);
          for (int i = 1; i <= neededVerts; i++) {
            verts.Add(prevVert + dir * dist * i / neededVerts);
          }
        }
      };

      for (int i = 0; i < points.Count; i++) {
        var point = points[i];
        if (i == 0) {
          // Pads addedPoints vertices at lastPartOffset spacing left of the first point, farthest
          // first, mirrored right of the last point.
          for (var j = addedPoints; j >= 1; j--) {
            verts.Add(point - new Vector3(lastPartOffset * j, 0, 0));
          }
        }
        add(point);
        if (i == points.Count - 1) {
          for (int j = 1; j <= addedPoints; j++) {
            verts.Add(point + new Vector3(lastPartOffset * j, 0, 0));
          }
        }
      }
      // The fill edge sits fillYOffset below the car's height at rebuild time.
      backgroundTerrain.fillY = carPos.y - fillYOffset;
      backgroundTerrain.Build(false);
    }
  }
}
