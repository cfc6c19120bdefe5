// Stand-in for spine-csharp's data types. The skeletons' art is missing, so a skeleton is blank:
// any animation name is found and lasts SkeletonData.BlankDuration seconds, with no keys or events.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        public const float BlankDuration = 0.5f;

        readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        public string Name { get; set; }

        /// <summary>Every name is a blank animation of BlankDuration seconds.</summary>
        public Animation FindAnimation(string name)
        {
            Animation a;
            // spine-csharp's FindAnimation gives null for a name it does not hold. Here an unknown
            // name creates and caches a blank Animation of BlankDuration seconds, so every lookup
            // succeeds and the same name always returns the same object.
            if (!animations.TryGetValue(name, out a))
                animations[name] = a = new Animation(name, BlankDuration);
            return a;
        }
    }

    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }
        public float Duration { get; set; }
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data)
        {
            Data = data;
        }

        public SkeletonData Data { get; private set; }
        public float R { get; set; } = 1f;
        public float G { get; set; } = 1f;
        public float B { get; set; } = 1f;
        public float A { get; set; } = 1f;
    }

    public class EventData
    {
        public EventData(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }
    }

    public class Event
    {
        public Event(EventData data)
        {
            Data = data;
        }

        public EventData Data { get; private set; }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }

        public override string ToString() { return Data.Name; }
    }

    /// <summary>A list whose backing array is open as Items.</summary>
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items = new T[4];
        public int Count;

        public void Add(T item)
        {
            if (Count == Items.Length) Array.Resize(ref Items, Count * 2);
            Items[Count++] = item;
        }

        public void Clear()
        {
            Array.Clear(Items, 0, Count);
            Count = 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return Items[i];
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class AtlasPage
    {
        public string name;
        public object rendererObject;
        public int width, height;
    }
}
