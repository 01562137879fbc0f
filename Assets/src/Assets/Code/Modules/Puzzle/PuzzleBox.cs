using UnityEngine;

namespace Assets.Code.Modules.Puzzle {
  /// <summary>A world's picture puzzle: width × height parts cut from material's picture.</summary>
  public class PuzzleBox : MonoBehaviour {
    public int width = 3, height = 2;
    public Material material;
  }
}
