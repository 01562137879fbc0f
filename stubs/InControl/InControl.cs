// Stand-in for InControl (InControl.OneAxisInputControl, PlayerAction): a controller input that
// reads as true while pressed. Its state comes from the device or bindings driving it; this port
// has no game controller, so nothing presses it.
namespace InControl {
  public class OneAxisInputControl {
    public bool IsPressed { get; protected set; }

    public static implicit operator bool(OneAxisInputControl control) => control.IsPressed;
  }

  public class PlayerAction : OneAxisInputControl { }
}
