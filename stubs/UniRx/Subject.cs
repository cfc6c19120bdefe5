// Stand-in for UniRx's Subject<T>: an observable that is also an observer. OnNext hands the value
// to every current subscriber; OnError or OnCompleted end it, and later subscribers get the end.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public class Subject<T> : IObservable<T>, IObserver<T>, IDisposable
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        bool stopped;
        Exception error;

        public bool HasObservers { get { return observers.Count > 0; } }

        public void OnNext(T value)
        {
            if (stopped) return;
            foreach (var o in observers.ToArray()) o.OnNext(value);
        }

        public void OnError(Exception e)
        {
            if (stopped) return;
            stopped = true;
            error = e;
            var list = observers.ToArray();
            observers.Clear();
            foreach (var o in list) o.OnError(e);
        }

        public void OnCompleted()
        {
            if (stopped) return;
            stopped = true;
            var list = observers.ToArray();
            observers.Clear();
            foreach (var o in list) o.OnCompleted();
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (stopped)
            {
                if (error != null) observer.OnError(error); else observer.OnCompleted();
                return Disposable.Empty;
            }
            observers.Add(observer);
            return Disposable.Create(() => observers.Remove(observer));
        }

        /// <summary>
        /// In this stub a disposed subject drops later values silently and hands later subscribers
        /// OnCompleted, unlike UniRx, which throws ObjectDisposedException on either.
        /// </summary>
        public void Dispose()
        {
            stopped = true;
            observers.Clear();
        }
    }
}
