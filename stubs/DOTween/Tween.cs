// Stand-in for DOTween's Tween, Tweener and Sequence: timed value changes that the DOTween driver advances each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);

    public enum LoopType { Restart, Yoyo, Incremental }
    /// <summary>
    /// This stub has only Normal. DOTween also has Late, Fixed and Manual.
    /// </summary>
    public enum UpdateType { Normal }
    /// <summary>
    /// This stub has no LocalAxisAdd, which DOTween's RotateMode has.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd }
    /// <summary>
    /// This stub has only None and Numerals. DOTween's ScrambleMode also has All, Uppercase,
    /// Lowercase and Custom.
    /// </summary>
    public enum ScrambleMode { None, Numerals }

    public abstract class Tween
    {
        public object id;
        public TweenCallback onComplete;

        internal object target;
        internal TweenCallback onStart;
        internal float duration, delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal EaseFunction customEase;
        internal bool independentUpdate, autoKill = true, isRelative;
        internal bool active = true, playing = true, started, complete;
        internal Sequence parent;
        internal float delayElapsed;
        internal double position;

        internal bool Infinite => loops < 0 && parent == null && duration > 0f;
        internal int LoopCount => loops < 0 ? 1 : Math.Max(1, loops);
        internal double Length => duration <= 0f ? 0d : (double)duration * LoopCount;

        internal abstract void Startup();
        internal abstract void Render(bool callbacks);

        internal void MoveTo(double pos, bool callbacks)
        {
            position = pos;
            Render(callbacks);
        }

        // Loop index and fraction of the loop at the current position.
        internal void LoopAt(out int loop, out float t)
        {
            if (duration <= 0f || (!Infinite && position >= Length))
            {
                loop = LoopCount - 1;
                t = 1f;
                return;
            }
            loop = (int)Math.Floor(position / duration);
            t = (float)(position / duration - loop);
            if (!Infinite && loop >= LoopCount) { loop = LoopCount - 1; t = 1f; }
        }

        internal float Eased(float t) => EaseManager.Evaluate(ease, customEase, t, duration);

        internal void Begin(bool callbacks)
        {
            started = true;
            if (callbacks) DOTween.Fire(onStart, this);
            Startup();
        }

        internal void Advance(float dt)
        {
            if (!active || !playing || complete) return;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            if (!started)
            {
                Begin(true);
                if (!active || !playing) return;
            }
            double to = position + dt;
            bool end = !Infinite && to >= Length;
            MoveTo(end ? Length : to, true);
            if (end && active && playing && !complete) Finish(true);
        }

        internal void Finish(bool callbacks)
        {
            complete = true;
            if (callbacks) DOTween.Fire(onComplete, this);
            if (parent == null && autoKill && active) Kill();
        }

        internal virtual void Kill()
        {
            active = false;
            playing = false;
        }

        internal void DoComplete(bool withCallbacks)
        {
            if (!active || complete || Infinite) return;
            if (!started) Begin(false);
            delayElapsed = delay;
            MoveTo(Length, withCallbacks);
            if (!active) return;
            Finish(true);
            if (parent != null) Kill();
        }

        internal void DoGoto(float to, bool andPlay)
        {
            if (!active || parent != null) return;
            if (!started) Begin(false);
            delayElapsed = delay;
            double p = Math.Max(0d, to);
            if (!Infinite && p >= Length)
            {
                MoveTo(Length, false);
                playing = andPlay;
                if (active && !complete) Finish(true);
                return;
            }
            complete = false;
            MoveTo(p, false);
            playing = andPlay;
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float, int> apply;
        internal VectorOptions options;

        internal Tweener(float duration)
        {
            this.duration = duration;
        }

        internal override void Startup() => startup?.Invoke();

        internal override void Render(bool callbacks)
        {
            LoopAt(out int loop, out float t);
            bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
            try { apply(Eased(back ? 1f - t : t), loopType == LoopType.Incremental ? loop : 0); }
            catch (Exception e) { DOTween.SafeMode(e, this); }
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        float lastStart;
        int currentLoop;
        double lastLocal;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal override void Startup() { }

        internal void AddTween(Tween t, float at)
        {
            if (t == null || t.parent != null || t == this) return;
            t.parent = this;
            t.playing = true;
            AddItem(new Item { time = at, tween = t });
            duration = Math.Max(duration, at + t.delay + (float)t.Length);
            lastStart = at;
        }

        internal void AddCallback(TweenCallback callback, float at)
        {
            AddItem(new Item { time = at, callback = callback });
            duration = Math.Max(duration, at);
            lastStart = at;
        }

        internal void AddInterval(float interval)
        {
            lastStart = duration;
            duration += interval;
        }

        internal void Prepend(float interval)
        {
            foreach (Item i in items) i.time += interval;
            duration += interval;
            lastStart += interval;
        }

        internal float LastStart => lastStart;

        void AddItem(Item item)
        {
            int index = items.Count;
            while (index > 0 && items[index - 1].time > item.time) index--;
            items.Insert(index, item);
        }

        internal IEnumerable<Tween> Nested()
        {
            foreach (Item i in items.ToArray())
                if (i.tween != null)
                {
                    yield return i.tween;
                    if (i.tween is Sequence s)
                        foreach (Tween n in s.Nested()) yield return n;
                }
        }

        internal override void Kill()
        {
            base.Kill();
            foreach (Item i in items)
                if (i.tween != null && i.tween.active) i.tween.Kill();
        }

        internal override void Render(bool callbacks)
        {
            LoopAt(out int loop, out float t);
            if (loop != currentLoop)
            {
                if (loopType != LoopType.Yoyo) Rewind();
                currentLoop = loop;
            }
            bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
            float e = Eased(back ? 1f - t : t);
            Seek(e >= 1f ? duration : (double)duration * e, callbacks);
        }

        void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Item item = items[i];
                item.fired = false;
                Tween n = item.tween;
                if (n != null && n.active && n.started)
                {
                    n.complete = false;
                    n.MoveTo(0d, false);
                }
            }
            lastLocal = 0d;
        }

        void Seek(double local, bool callbacks)
        {
            Item[] list = items.ToArray();
            if (local >= lastLocal)
            {
                lastLocal = local;
                foreach (Item item in list)
                {
                    if (!active || !playing) break;
                    if (item.time > local) break;
                    if (item.callback != null)
                    {
                        if (item.fired) continue;
                        item.fired = true;
                        if (callbacks) DOTween.Fire(item.callback, this);
                    }
                    else GotoNested(item.tween, local - item.time, callbacks);
                }
            }
            else
            {
                lastLocal = local;
                for (int i = list.Length - 1; i >= 0; i--)
                {
                    Item item = list[i];
                    if (item.time > local) item.fired = false;
                    if (item.tween != null && item.tween.started) GotoNested(item.tween, Math.Max(0d, local - item.time), false);
                }
            }
        }

        static void GotoNested(Tween n, double local, bool callbacks)
        {
            if (!n.active || DOTween.IsDestroyed(n.target)) return;
            double p = local - n.delay;
            if (p < 0d)
            {
                if (n.started && (n.position > 0d || n.complete))
                {
                    n.complete = false;
                    n.MoveTo(0d, false);
                }
                return;
            }
            if (!n.started)
            {
                n.Begin(callbacks);
                if (!n.active) return;
            }
            double length = n.Length;
            if (p >= length)
            {
                if (n.complete) return;
                n.MoveTo(length, callbacks);
                n.Finish(callbacks);
            }
            else
            {
                n.complete = false;
                n.MoveTo(p, callbacks);
            }
        }
    }
}
