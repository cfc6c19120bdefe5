// Stand-in for UniRx's main-thread scheduler: a hidden behaviour on a DontDestroyOnLoad object
// whose Update counts the pending timers down by Time.deltaTime (game time) and fires the due ones.
// Timers die with their runner (as when the engine is reset); the next timer makes a new runner.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public sealed class TimerRunner : MonoBehaviour
    {
        sealed class Entry
        {
            public float remaining;
            public Action action;
        }

        readonly List<Entry> pending = new List<Entry>();
        static TimerRunner runner;

        /// <summary>Runs action on the frame where seconds of game time have passed; the handle
        /// cancels it.</summary>
        public static IDisposable Schedule(float seconds, Action action)
        {
            if (runner == null)
            {
                var go = new GameObject("UniRx.TimerRunner");
                go.hideFlags = HideFlags.HideInHierarchy;
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<TimerRunner>();
            }
            var entry = new Entry { remaining = seconds, action = action };
            var list = runner.pending;
            list.Add(entry);
            return Disposable.Create(() => list.Remove(entry));
        }

        public void Update()
        {
            float dt = Time.deltaTime;
            foreach (var e in pending.ToArray())
            {
                if (!pending.Contains(e)) continue;
                e.remaining -= dt;
                if (e.remaining > 0f) continue;
                pending.Remove(e);
                e.action();
            }
        }
    }
}
