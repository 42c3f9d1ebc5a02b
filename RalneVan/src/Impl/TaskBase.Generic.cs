/*
 * Carries a typed result on top of the non-generic TaskBase lifecycle. Start, NotifyWhenFinished
 * and both Finish methods hand off to base members and return the same instance so calls can be
 * chained. The result is assigned inside the same Locker lock as the Finish call, so the stored
 * value and the completion state change together.
 */
using System;
using JetBrains.Annotations;

namespace RalneVan.Impl {
  public abstract class TaskBase<TResult> : TaskBase, ITask<TResult> {
    #region Fields

    [UsedImplicitly]
    private TResult result;

    #endregion

    #region Properties

    public TResult Result {
      [UsedImplicitly]
      get { return result; }
      private set { result = value; }
    }

    #endregion

    #region Methods

    protected TaskBase() : base() {}

    [UsedImplicitly]
    public ITask<TResult> Start() {
      StartTask();
      return this;
    }

    [UsedImplicitly]
    public ITask<TResult> NotifyWhenFinished(Action<ITask<TResult>> callback) {
      Assert.Is(null != callback);
      // Wraps the typed callback in the base class's untyped Action<ITask>. It ignores the
      // argument the base passes and casts this back to ITask<TResult>.
      Action<ITask> task
        = delegate {
            callback((ITask<TResult>)this);
          };
      base.NotifyWhenFinished(task);
      return this;
    }

    public ITask<TResult> FinishSuccessfully(TResult result) {
      lock(Locker) {
        Result = result;
        Finish(true, null);
      }

      return this;
    }

    public ITask<TResult> FinishUnsuccessfully(TResult defaultResult,
                                               string error)
    {
      lock(Locker) {
        Result = defaultResult;
        Finish(false, error);
      }

      return this;
    }

    #endregion
  }
}
