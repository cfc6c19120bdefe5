// Stand-in for UniRx's Observable: Timer (fires once after its due time in game time, counted on
// the engine's frames by a hidden runner), the Subscribe overloads, and the operators the game
// calls (AsObservable, Select, DoOnCompleted).
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>Emits 0 once, dueTime of game time after subscribing, then completes.
        /// Disposing the subscription before then cancels it.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return new AnonymousObservable<long>(observer =>
                TimerRunner.Schedule((float)dueTime.TotalSeconds, () =>
                {
                    observer.OnNext(0L);
                    observer.OnCompleted();
                }));
        }

        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return new AnonymousObservable<T>(source.Subscribe);
        }

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
        {
            return new AnonymousObservable<TR>(observer => source.Subscribe(new AnonymousObserver<T>(
                x => observer.OnNext(selector(x)), observer.OnError, observer.OnCompleted)));
        }

        /// <summary>Runs onCompleted when the source completes, before passing the completion on.</summary>
        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted)
        {
            return new AnonymousObservable<T>(observer => source.Subscribe(new AnonymousObserver<T>(
                observer.OnNext, observer.OnError, () => { onCompleted(); observer.OnCompleted(); })));
        }
    }

    /// <summary>Subscribe overloads taking actions. An error with no onError handler is thrown,
    /// as UniRx does.</summary>
    public static class ObservableExtensions
    {
        static readonly Action<Exception> Throw = e => ExceptionDispatchInfo.Throw(e);

        public static IDisposable Subscribe<T>(this IObservable<T> source)
        {
            return source.Subscribe(new AnonymousObserver<T>(null, Throw, null));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, Throw, null));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, onError, null));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, Throw, onCompleted));
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, onError, onCompleted));
        }
    }

    sealed class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;
        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe) { this.subscribe = subscribe; }
        public IDisposable Subscribe(IObserver<T> observer) { return subscribe(observer) ?? Disposable.Empty; }
    }

    /// <summary>Calls its actions until the first OnError or OnCompleted.</summary>
    sealed class AnonymousObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;
        readonly Action<Exception> onError;
        readonly Action onCompleted;
        bool stopped;

        public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value) { if (!stopped && onNext != null) onNext(value); }

        public void OnError(Exception error)
        {
            if (stopped) return;
            stopped = true;
            if (onError != null) onError(error);
        }

        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            if (onCompleted != null) onCompleted();
        }
    }
}
