// Stand-in for UniRx's main-thread scheduler: an Rx scheduler whose clock is the engine's simulated
// time and whose work runs on the engine's main thread.
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;

namespace UniRx
{
    sealed class EngineScheduler : IScheduler
    {
        public static readonly EngineScheduler Instance = new EngineScheduler();

        public DateTimeOffset Now
        {
            // The clock counts engine seconds from 1970 UTC rather than wall-clock time as UniRx's
            // main-thread scheduler does, so Engine.Now of 2.5 reads as 2.5 seconds past midnight,
            // 1 January 1970.
            get { return DateTimeOffset.UnixEpoch.AddTicks((long)Math.Round(Engine.Now * TimeSpan.TicksPerSecond)); }
        }

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, TimeSpan.Zero, action);
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, dueTime - Now, action);
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var work = new MultipleAssignmentDisposable();
            Action run = () => {
                if (!work.IsDisposed) {
                    work.Disposable = action(this, state);
                }
            };
            if (dueTime > TimeSpan.Zero) {
                work.Disposable = Engine.Schedule(dueTime.TotalSeconds, run);
            } else {
                Engine.Post(run);
            }
            return work;
        }
    }
}
