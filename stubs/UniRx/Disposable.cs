// Stand-in for UniRx's Disposable helpers, AddTo and CompositeDisposable: handles whose Dispose runs an
// action once, and a collection of handles that disposes what it holds on Clear or Dispose.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    public static class Disposable
    {
        public static readonly IDisposable Empty = new ActionDisposable(null);

        public static IDisposable Create(Action onDispose)
        {
            return new ActionDisposable(onDispose);
        }

        sealed class ActionDisposable : IDisposable
        {
            Action action;
            public ActionDisposable(Action action) { this.action = action; }
            public void Dispose()
            {
                var a = action;
                action = null;
                if (a != null) a();
            }
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Puts the handle into the container (a CompositeDisposable, say) and returns it.</summary>
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }
    }

    public class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        readonly List<IDisposable> items = new List<IDisposable>();

        public bool IsDisposed { get; private set; }
        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }

        public void Add(IDisposable item)
        {
            if (IsDisposed) item.Dispose(); else items.Add(item);
        }

        public bool Remove(IDisposable item)
        {
            if (!items.Remove(item)) return false;
            item.Dispose();
            return true;
        }

        /// <summary>Disposes every held handle and empties the collection; it stays usable.</summary>
        public void Clear()
        {
            var list = items.ToArray();
            items.Clear();
            foreach (var d in list) d.Dispose();
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            Clear();
        }

        public bool Contains(IDisposable item) { return items.Contains(item); }
        public void CopyTo(IDisposable[] array, int index) { items.CopyTo(array, index); }
        public IEnumerator<IDisposable> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
