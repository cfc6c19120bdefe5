// Stand-in for spine-csharp's AnimationState and TrackEntry. Tracks play blank animations: time
// runs on Update(delta); a finished loop or a non-looping end raises Complete; a queued entry
// replaces the current one once its delay has passed; a non-looping entry with nothing queued is
// cleared at its end. Replacing or clearing an entry raises End (while GetCurrent still returns
// it), and the new entry raises Start. Blank animations hold no event keys, so Event never fires.
using System.Collections.Generic;

namespace Spine
{
    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event StartEndDelegate Start;
        public event StartEndDelegate End;
#pragma warning disable CS0067 // blank animations hold no event keys, so nothing raises it
        public event EventDelegate Event;
#pragma warning restore CS0067
        public event CompleteDelegate Complete;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data)
        {
            Data = data;
        }

        public SkeletonData Data { get; private set; }
        public float TimeScale { get; set; } = 1f;

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        /// <summary>Plays the animation on the track now, dropping what was queued there.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry(Data.FindAnimation(animationName), loop);
            var current = GetCurrent(trackIndex);
            if (current != null) current.Next = null;
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>Queues the animation after the track's last entry. A delay of 0 or less counts
        /// from that entry's end; with nothing playing, it starts now.</summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var entry = new TrackEntry(Data.FindAnimation(animationName), loop);
            var last = GetCurrent(trackIndex);
            if (last == null)
            {
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.Next != null) last = last.Next;
            if (delay <= 0f) delay += last.EndTime;
            entry.Delay = delay;
            last.Next = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            var current = GetCurrent(trackIndex);
            if (current == null) return;
            RaiseEnd(trackIndex, current);
            if (GetCurrent(trackIndex) == current) tracks[trackIndex] = null;
        }

        public void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
        }

        /// <summary>Advances every track by delta seconds (times TimeScale and the entry's TimeScale).</summary>
        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                var current = tracks[i];
                if (current == null) continue;
                float last = current.LastTime;
                current.Time += delta * TimeScale * current.TimeScale;
                current.LastTime = current.Time;
                float end = current.EndTime;
                if (end > 0f)
                {
                    int loopsBefore = (int)(last / end), loopsNow = (int)(current.Time / end);
                    bool completed = current.Loop ? loopsNow > loopsBefore : last < end && current.Time >= end;
                    if (completed)
                    {
                        int count = current.Loop ? loopsNow : 1;
                        current.RaiseComplete(this, i, count);
                        if (Complete != null) Complete(this, i, count);
                    }
                }
                if (tracks[i] != current) continue;
                var next = current.Next;
                if (next != null)
                {
                    if (current.Time >= next.Delay)
                    {
                        next.Time = current.Time - next.Delay;
                        next.LastTime = next.Time;
                        SetCurrent(i, next);
                    }
                }
                else if (!current.Loop && current.Time >= end)
                {
                    ClearTrack(i);
                }
            }
        }

        void SetCurrent(int index, TrackEntry entry)
        {
            while (tracks.Count <= index) tracks.Add(null);
            var current = tracks[index];
            if (current != null) RaiseEnd(index, current);
            tracks[index] = entry;
            entry.RaiseStart(this, index);
            if (Start != null) Start(this, index);
        }

        void RaiseEnd(int index, TrackEntry entry)
        {
            if (entry.ended) return;
            entry.ended = true;
            entry.RaiseEnd(this, index);
            if (End != null) End(this, index);
        }
    }

    public class TrackEntry
    {
        internal bool ended;

        public event AnimationState.StartEndDelegate Start;
        public event AnimationState.StartEndDelegate End;
        public event AnimationState.CompleteDelegate Complete;

        public TrackEntry(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
            EndTime = animation.Duration;
        }

        public Animation Animation { get; private set; }
        public bool Loop { get; set; }
        /// <summary>Seconds played. Setting it to EndTime finishes the entry on the next update.</summary>
        public float Time { get; set; }
        public float LastTime { get; set; }
        public float EndTime { get; set; }
        public float Delay { get; set; }
        public float TimeScale { get; set; } = 1f;
        public TrackEntry Next { get; set; }

        internal void RaiseStart(AnimationState state, int index) { if (Start != null) Start(state, index); }
        internal void RaiseEnd(AnimationState state, int index) { if (End != null) End(state, index); }
        internal void RaiseComplete(AnimationState state, int index, int count) { if (Complete != null) Complete(state, index, count); }

        public override string ToString() { return Animation.Name; }
    }
}
