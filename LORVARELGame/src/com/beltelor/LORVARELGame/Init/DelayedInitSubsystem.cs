using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Init {
  /// <summary>A part of the framework that starts later; future completes once it has started.</summary>
  public interface IDelayedInitSubsystem<A> {
    Future<A> future { get; }
  }

  public interface ITryInitSubsystem<A> : IDelayedInitSubsystem<A> {
    /// <summary>Starts the subsystem unless it already has; later calls do nothing.</summary>
    void tryInit();
  }

  public class DelayedInitSubsystem<A> : ITryInitSubsystem<A> {
    readonly Fn<A> create;
    readonly Promise<A> promise;
    public Future<A> future { get; }

    public DelayedInitSubsystem(Fn<A> create) {
      this.create = create;
      future = Future<A>.async(out promise);
    }

    public void tryInit() {
      if (!future.isCompleted) promise.complete(create());
    }

    public override string ToString() => $"{nameof(DelayedInitSubsystem<A>)}({future})";
  }
}
