/*
 * Queues inputs and passes each to execute with its own promise, keeping at most maxTasks running
 * at once. Completing a promise frees a slot and starts the next waiting input, in arrival order.
 * The running count is shared between enqueue and the completion handlers.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>
  /// Runs at most maxTasks tasks at a time; later requests wait in order until a running task's
  /// promise is completed.
  /// </summary>
  public class ASyncNAtATimeQueue<A, B> {
    readonly Act<A, Promise<B>> execute;
    readonly int maxTasks;
    readonly Queue<Tpl<A, Promise<B>>> waiting = new Queue<Tpl<A, Promise<B>>>();
    int running;

    public ASyncNAtATimeQueue(Act<A, Promise<B>> execute, int maxTasks) {
      this.execute = execute;
      this.maxTasks = maxTasks;
    }

    public Future<B> enqueue(A input) {
      var f = Future<B>.async(out var promise);
      waiting.Enqueue(F.t(input, promise));
      runNext();
      return f;
    }

    void runNext() {
      // With maxTasks of 0 or less nothing ever runs, so every returned future stays pending.
      if (running >= maxTasks || waiting.Count == 0) return;
      var t = waiting.Dequeue();
      running++;
      // The handler is attached before execute, so a promise completed inside execute still frees
      // its slot at once.
      t._2.future.onComplete(_ => {
        running--;
        runNext();
      });
      execute(t._1, t._2);
    }
  }

  public static class ASyncNAtATimeQueue {
    public static ASyncNAtATimeQueue<A, B> a<A, B>(Act<A, Promise<B>> execute, int maxTasks) =>
      new ASyncNAtATimeQueue<A, B>(execute, maxTasks);
  }
}
