// Stand-in for TypeSafe (TypeSafe.Scene): one scene of the generated SRScenes class, its name and
// build index.
namespace TypeSafe {
  public struct Scene {
    public readonly string name;
    public readonly int index;

    public Scene(string name, int index) {
      this.name = name;
      this.index = index;
    }
  }
}
