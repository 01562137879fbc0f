namespace Assets.Code.Screens {
  /// <summary>A part of a forwarded screen that may take the back button.</summary>
  public interface IScreenElement {
    bool handleBack();
  }

  /// <summary>Ticked by its ScreenForwarder whenever the screen ticks.</summary>
  public interface IScreenElementTick {
    void tick();
  }
}
