// Stand-in for TypeSafe (TypeSafe.Layer): one Unity layer of the generated SRLayers class, its name
// and index; as an int it is the layer index that GameObject.layer holds.
namespace TypeSafe {
  public struct Layer {
    public readonly string name;
    public readonly int index;

    public Layer(string name, int index) {
      this.name = name;
      this.index = index;
    }

    public static implicit operator int(Layer layer) => layer.index;
  }
}
