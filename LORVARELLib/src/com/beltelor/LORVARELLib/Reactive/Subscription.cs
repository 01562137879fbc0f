/*
 * A Subscription runs its unsubscribe action at most once. The first unsubscribe or Dispose runs
 * it; later calls return false and do nothing.
 */
using System;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Reactive {
  public interface ISubscription : IDisposable {
    /// <summary>Returns true if this call ended the subscription.</summary>
    bool unsubscribe();
  }

  public class Subscription : ISubscription {
    /// <summary>A subscription that is already over.</summary>
    public static readonly ISubscription empty = new Subscription(() => { }, subscribed: false);

    readonly Act onUnsubscribe;
    bool isSubscribed;

    public Subscription(Act onUnsubscribe) : this(onUnsubscribe, true) {}

    Subscription(Act onUnsubscribe, bool subscribed) {
      this.onUnsubscribe = onUnsubscribe;
      isSubscribed = subscribed;
    }

    public bool unsubscribe() {
      if (!isSubscribed) return false;
      // The flag is cleared before the action runs, so an unsubscribe called again from inside the
      // action returns false instead of running it twice.
      isSubscribed = false;
      onUnsubscribe();
      return true;
    }

    public void Dispose() => unsubscribe();
  }
}
