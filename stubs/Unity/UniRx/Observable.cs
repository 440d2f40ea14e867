// Stand-in for UniRx's Observable operators and Subscribe, handed on to System.Reactive; time runs on
// the engine's clock (EngineScheduler).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<T> Return<T>(T value)
        {
            return Rx.Return(value);
        }

        public static IObservable<Unit> ReturnUnit()
        {
            return Rx.Return(Unit.Default);
        }

        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return Rx.Timer(dueTime, EngineScheduler.Instance);
        }

        // The last value of each source, in input order, once all have completed; one error fails all;
        // no sources give an empty array.
        public static IObservable<T[]> WhenAll<T>(IEnumerable<IObservable<T>> sources)
        {
            return Rx.DefaultIfEmpty(System.Reactive.Linq.ObservableEx.ForkJoin(sources), new T[0]);
        }

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector)
        {
            return Rx.Select(source, selector);
        }

        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Delay(source, dueTime, EngineScheduler.Instance);
        }

        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Timeout(source, dueTime, EngineScheduler.Instance);
        }

        // Passes a value, then drops values until dueTime has passed on the engine's clock.
        public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Defer(() => {
                DateTimeOffset? openAt = null;
                return Rx.Where(source, _ => {
                    DateTimeOffset now = EngineScheduler.Instance.Now;
                    if (openAt > now) {
                        return false;
                    }
                    openAt = now + dueTime;
                    return true;
                });
            });
        }

        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return Rx.Create<Unit>(observer => {
                UnityAction onClick = () => observer.OnNext(Unit.Default);
                button.onClick.AddListener(onClick);
                return () => button.onClick.RemoveListener(onClick);
            });
        }
    }

}

// UniRx's Subscribe overloads are reached from files that import neither UniRx nor System, so they
// live in the global namespace.
public static class ObservableSubscribeExtensions
{
    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
    {
        return System.ObservableExtensions.Subscribe(source, onNext);
    }

    public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
    {
        return System.ObservableExtensions.Subscribe(source, onNext, onError);
    }
}
