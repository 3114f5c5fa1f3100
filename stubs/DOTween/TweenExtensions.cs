// Stand-in for DOTween's tween settings, sequence building and tween control methods; a null or killed tween is ignored.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) { t.ease = ease; t.customEase = null; }
            return t;
        }

        public static T SetEase<T>(this T t, EaseFunction customEase) where T : Tween
        {
            if (t != null) t.customEase = customEase;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.started) t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && !t.started) t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && !t.started) t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null) t.independentUpdate = isIndependentUpdate;
            return t;
        }

        /// <summary>
        /// This stub ignores updateType and only stores the independent-update flag. DOTween runs
        /// the tween in the Late, Fixed or Manual update when one of those is given.
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
            => t.SetUpdate(isIndependentUpdate);

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null) t.target = target;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null) t.id = id;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            if (t != null && !t.started) t.isRelative = isRelative;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (t != null) t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s?.AddTween(t, s.duration);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s?.AddTween(t, s.LastStart);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s?.AddTween(t, atPosition);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s?.AddCallback(callback, s.duration);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s?.AddInterval(interval);
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            s?.Prepend(interval);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.parent != null) return;
            if (complete) t.DoComplete(false);
            if (t.active) t.Kill();
        }

        public static void Complete(this Tween t) => t.Complete(false);

        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t != null && t.parent == null) t.DoComplete(withCallbacks);
        }

        public static void Goto(this Tween t, float to, bool andPlay = false) => t?.DoGoto(to, andPlay);

        public static bool IsComplete(this Tween t) => t != null && t.active && t.complete;

        public static bool IsPlaying(this Tween t) => t != null && t.active && DOTween.IsPlaying(t);

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null) t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null) t.playing = false;
            return t;
        }

        public static void TogglePause(this Tween t)
        {
            if (t != null && t.active && t.parent == null) t.playing = !t.playing;
        }
    }
}
