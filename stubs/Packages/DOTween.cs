// Stand-in for the DOTween package, written for this project's build: a small tween engine with only the members src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<T>();
    public delegate void DOSetter<T>(T x);

    /// <summary>
    /// This stub's Ease lists only these nine curves; DOTween's Ease has many more, such as
    /// InOutQuad and OutElastic, and none of those exist here.
    /// </summary>
    public enum Ease { Linear, InSine, InOutSine, OutQuad, OutCubic, InQuart, InExpo, InBack, OutBack }
    /// <summary>
    /// DOTween's LoopType also has Incremental, which this stub lacks.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// Only Fast is defined here; DOTween's RotateMode also has FastBeyond360, WorldAxisAdd and
    /// LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }
    /// <summary>
    /// DOTween also defines Harmonic; this stub has Full alone, and its DOShakePosition ignores the
    /// mode argument entirely.
    /// </summary>
    public enum ShakeRandomnessMode { Full }

    /// <summary>Base of tweeners and sequences. Times are kept in double so long infinite loops stay precise.</summary>
    public abstract class Tween
    {
        internal object target;
        internal double duration, delay, delayElapsed, elapsed, seqPos, lastRendered = -1;
        internal int loops = 1;
        internal long lastLoop = -1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool isRelative, independent, alive = true, started, completed, paused, nested, endFired;
        internal TweenCallback onUpdate, onComplete;

        /// <summary>Length of all loops (a forever loop counts as int.MaxValue loops).</summary>
        internal double Full => duration * loops;
        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        public bool IsActive() => alive;
        /// <summary>
        /// In DOTween, WaitForCompletion gives a YieldInstruction; this stub returns a plain
        /// IEnumerator that a coroutine polls each frame instead.
        /// </summary>
        public TweenWaiter WaitForCompletion() => new TweenWaiter(this);

        /// <summary>Kill(false) removes it silently; Kill(true) first jumps to the end and calls OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (!alive) return;
            if (complete) Finish(); else Stop();
        }

        /// <summary>Jumps to a time (loops included, delay skipped); the tween is paused unless andPlay.</summary>
        public void Goto(float to, bool andPlay = false)
        {
            if (!alive) return;
            if (TargetGone) { Stop(); return; }
            Begin();
            if (!alive) return;
            elapsed = Math.Max(0.0, to);
            paused = !andPlay;
            if (elapsed >= Full) { Finish(); return; }
            Render(elapsed);
            DOTween.Call(onUpdate);
        }

        internal void Begin()
        {
            if (started) return;
            started = true;
            OnBegin();
        }

        internal void Stop()
        {
            alive = false;
            DOTween.Remove(this);
            OnStopped();
        }

        /// <summary>Sets the end values, then calls OnUpdate and OnComplete once.</summary>
        internal void Finish()
        {
            if (!alive) return;
            if (TargetGone) { Stop(); return; }
            Begin();
            if (!alive) return;
            elapsed = Full;
            Render(elapsed);
            completed = true;
            Stop();
            DOTween.Call(onUpdate);
            DOTween.Call(onComplete);
        }

        /// <summary>One top-level tick: delay first, then start values are read, then the tween advances.</summary>
        internal void Update(double dt)
        {
            if (paused) return;
            if (TargetGone) { Stop(); return; }
            if (!started)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                Begin();
                if (!alive) return;
            }
            elapsed += dt;
            if (elapsed >= Full) { Finish(); return; }
            Render(elapsed);
            DOTween.Call(onUpdate);
        }

        /// <summary>Maps a time over all loops to a time inside one loop (mirrored on odd yoyo loops).</summary>
        internal void Render(double t)
        {
            double d = duration, local;
            long idx;
            if (d <= 0) { idx = loops - 1; local = 0; }
            else if (t >= Full) { idx = loops - 1; local = d; }
            else
            {
                idx = Math.Min((long)Math.Floor(t / d), loops - 1L);
                local = Math.Min(t - idx * d, d);
            }
            // Crossing into a later loop first plays the end of the loop left, so nested tweens finish it too.
            if (d > 0 && lastLoop >= 0 && idx > lastLoop) RenderLocal(loopType == LoopType.Yoyo && (lastLoop & 1) == 1 ? 0 : d);
            lastLoop = idx;
            if (loopType == LoopType.Yoyo && (idx & 1) == 1) local = d - local;
            RenderLocal(local);
        }

        internal abstract void OnBegin();
        internal abstract void RenderLocal(double local);
        internal virtual void OnStopped() { }
    }

    /// <summary>Tweens one value: setup reads the start value (given isRelative) and returns the setter of an eased 0..1 progress.</summary>
    public class Tweener : Tween
    {
        readonly Func<bool, Action<float>> setup;
        Action<float> apply;

        internal Tweener(object target, float duration, Func<bool, Action<float>> setup)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            this.setup = setup;
            DOTween.Add(this);
        }

        internal override void OnBegin() => apply = setup?.Invoke(isRelative);

        internal override void RenderLocal(double local)
        {
            if (apply == null || TargetGone) return;
            apply(duration > 0 ? DOTween.Evaluate(ease, (float)(local / duration)) : 1f);
        }
    }

    /// <summary>A timeline of nested tweens, driven by the sequence only.</summary>
    public class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();
        double lastInsert;

        internal Sequence()
        {
            ease = Ease.Linear;
            DOTween.Add(this);
        }

        /// <summary>Places the tween after everything so far.</summary>
        public Sequence Append(Tween t) => Insert(t, duration);

        /// <summary>Places the tween where the previous Append/Join was placed.</summary>
        public Sequence Join(Tween t) => Insert(t, lastInsert);

        Sequence Insert(Tween t, double at)
        {
            if (t == null || !t.alive || t.nested || t == this) return this;
            DOTween.Remove(t);
            t.nested = true;
            t.paused = false;
            lastInsert = at;
            t.seqPos = at + t.delay; // the child's own delay shifts its place
            children.Add(t);
            duration = Math.Max(duration, t.seqPos + t.Full);
            return this;
        }

        internal override void OnBegin() { }

        internal override void OnStopped()
        {
            foreach (var c in children.ToArray()) if (c.alive) c.Stop();
        }

        internal override void RenderLocal(double local)
        {
            double T = local;
            if (ease != Ease.Linear && duration > 0) T = DOTween.Evaluate(ease, (float)(local / duration)) * duration;
            // Children not reached yet go back to their start (latest first), then the reached ones play in order,
            // so a later child on the same property wins.
            for (int i = children.Count - 1; i >= 0; i--)
                if (T < children[i].seqPos) Drive(children[i], 0, true);
            for (int i = 0; i < children.Count; i++)
                if (T >= children[i].seqPos) Drive(children[i], Math.Min(T - children[i].seqPos, children[i].Full), false);
        }

        static void Drive(Tween c, double lt, bool rewind)
        {
            if (!c.alive) return;
            if (c.TargetGone) { c.Stop(); return; } // a destroyed target is skipped, untouched
            if (rewind && !c.started) return;
            c.Begin();
            if (!c.alive || lt == c.lastRendered) return;
            c.lastRendered = lt;
            c.elapsed = lt;
            c.Render(lt);
            DOTween.Call(c.onUpdate);
            if (lt < c.Full) c.endFired = false;
            else if (!c.endFired) { c.endFired = true; DOTween.Call(c.onComplete); }
        }
    }

    /// <summary>Yielded from a coroutine: keeps it waiting while the tween is active and not complete.</summary>
    public sealed class TweenWaiter : IEnumerator
    {
        readonly Tween tween;
        internal TweenWaiter(Tween tween) { this.tween = tween; }
        public object Current => null;
        public bool MoveNext() => tween != null && tween.alive && !tween.completed;
        public void Reset() { }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static readonly List<Tween> buffer = new List<Tween>();

        internal static void Add(Tween t) => tweens.Add(t);
        internal static void Remove(Tween t) => tweens.Remove(t);

        public static Sequence Sequence() => new Sequence();

        /// <summary>Int tween through a getter/setter; values round to nearest.</summary>
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            new Tweener(null, duration, rel =>
            {
                int a = getter(), b = rel ? a + endValue : endValue;
                return p => setter(p == 1f ? b : (int)MathF.Round(a + (b - a) * p));
            });

        public static int KillAll(bool complete = false)
        {
            var all = tweens.ToArray();
            foreach (var t in all) t.Kill(complete);
            return all.Length;
        }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.alive && !t.nested && ReferenceEquals(t.target, target)) { t.Kill(complete); n++; }
            return n;
        }

        /// <summary>Called by the engine once a frame, after scripts and coroutines.</summary>
        internal static void Tick(float scaledDelta, float unscaledDelta)
        {
            if (tweens.Count == 0) return;
            buffer.Clear();
            buffer.AddRange(tweens); // callbacks may add or kill tweens meanwhile
            foreach (var t in buffer)
            {
                if (!t.alive || t.nested) continue;
                try { t.Update(t.independent ? unscaledDelta : scaledDelta); }
                catch (Exception e)
                {
                    // Like the package's safe mode: a tween that throws is logged and killed, the others go on.
                    Console.Error.WriteLine("DOTween: tween killed after an exception: " + e);
                    if (t.alive) t.Stop();
                }
            }
            buffer.Clear();
        }

        internal static void Call(TweenCallback cb) => cb?.Invoke();

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            const float c1 = 1.70158f, c3 = c1 + 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
                case Ease.OutCubic: { float u = 1f - t; return 1f - u * u * u; }
                case Ease.InQuart: return t * t * t * t;
                case Ease.InExpo: return MathF.Pow(2f, 10f * t - 10f);
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: { float u = t - 1f; return 1f + c3 * u * u * u + c1 * u * u; }
                default: { float u = 1f - t; return 1f - u * u; } // OutQuad
            }
        }
    }

    public static class DOVirtual
    {
        /// <summary>An empty tween that calls back after the delay.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = new Tweener(null, 0f, null) { delay = Math.Max(0f, delay), independent = ignoreTimeScale };
            t.onComplete = callback;
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }

        /// <summary>-1 or int.MaxValue loop forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t == null) return t;
            t.loops = loops < 0 || loops == int.MaxValue ? int.MaxValue : Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = Math.Max(0f, delay); return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (t != null) t.isRelative = isRelative; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.independent = isIndependentUpdate; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        // Lerps that land exactly on the end value at p == 1 (p may overshoot for Back eases).
        static float L(float a, float b, float p) => p == 1f ? b : a + (b - a) * p;
        static Vector2 L(Vector2 a, Vector2 b, float p) => new Vector2(L(a.x, b.x, p), L(a.y, b.y, p));
        static Vector3 L(Vector3 a, Vector3 b, float p) => new Vector3(L(a.x, b.x, p), L(a.y, b.y, p), L(a.z, b.z, p));
        static Color L(Color a, Color b, float p) => new Color(L(a.r, b.r, p), L(a.g, b.g, p), L(a.b, b.b, p), L(a.a, b.a, p));
        static Vector3 Add(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        static Vector3 Mul(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
        static Vector3 Snap(Vector3 v) => new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z));
        static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f; else if (d < -180f) d += 360f;
            return d;
        }

        static Tweener Tw(object target, float duration, Func<bool, Action<float>> setup) => new Tweener(target, duration, setup);

        // ---- Transform ----
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            Tw(t, duration, rel => { var a = t.position; var b = rel ? Add(a, endValue) : endValue; return p => t.position = L(a, b, p); });

        /// <summary>
        /// DOTween's DOMove, DOMoveY, DOLocalMoveY and DOAnchorPos also take an optional snapping
        /// flag, which these stub overloads lack.
        /// </summary>
        public static Tweener DOMoveY(this Transform t, float endValue, float duration) =>
            Tw(t, duration, rel =>
            {
                float a = t.position.y, b = rel ? a + endValue : endValue;
                return p => { var v = t.position; t.position = new Vector3(v.x, L(a, b, p), v.z); };
            });

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
            Tw(t, duration, rel =>
            {
                float a = t.localPosition.y, b = rel ? a + endValue : endValue;
                return p => { var v = t.localPosition; t.localPosition = new Vector3(v.x, L(a, b, p), v.z); };
            });

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            Tw(t, duration, rel => { var a = t.localScale; var b = rel ? Add(a, endValue) : endValue; return p => t.localScale = L(a, b, p); });

        public static Tweener DOScale(this Transform t, float endValue, float duration) =>
            t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        /// <summary>Each axis turns the shortest way from the start euler angle.</summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Tw(t, duration, rel =>
            {
                var a = t.localEulerAngles;
                var b = rel ? Add(a, endValue)
                    : new Vector3(a.x + DeltaAngle(a.x, endValue.x), a.y + DeltaAngle(a.y, endValue.y), a.z + DeltaAngle(a.z, endValue.z));
                return p => t.localEulerAngles = L(a, b, p);
            });

        /// <summary>Moves toward endValue with numJumps parabolic hops of height jumpPower on y.</summary>
        public static Tweener DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration) =>
            Tw(t, duration, rel =>
            {
                // DOTween's DOJump returns a Sequence and takes an optional snapping flag; this
                // stub has no snapping flag and builds a single Tweener whose eased progress
                // drives both the straight move and the hops.
                var a = t.position;
                var b = rel ? Add(a, endValue) : endValue;
                int n = Math.Max(1, numJumps);
                return p =>
                {
                    var v = L(a, b, p);
                    float f = p * n;
                    f -= MathF.Floor(f);
                    t.position = new Vector3(v.x, v.y + 4f * f * (1f - f) * jumpPower, v.z);
                };
            });

        /// <summary>Half-waves of decaying size: out along punch, back past the start by elasticity; 0 at both ends.</summary>
        static Vector3 PunchOffset(Vector3 punch, float p, int vibrato, float elasticity)
        {
            if (p <= 0f || p >= 1f) return new Vector3(0f, 0f, 0f);
            int halves = Math.Max(0, vibrato) + 1;
            float ph = p * halves;
            int k = Math.Min((int)ph, halves - 1);
            float wave = MathF.Sin((ph - k) * MathF.PI) * (1f - (float)k / halves);
            return Mul(punch, k % 2 == 0 ? wave : -wave * Math.Clamp(elasticity, 0f, 1f));
        }

        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            Tw(t, duration, rel =>
            {
                var a = t.localScale;
                return p => t.localScale = p >= 1f ? a : Add(a, PunchOffset(punch, p, vibrato, elasticity));
            });

        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false) =>
            Tw(t, duration, rel =>
            {
                var a = t.localPosition;
                return p =>
                {
                    var v = p >= 1f ? a : Add(a, PunchOffset(punch, p, vibrato, elasticity));
                    t.localPosition = snapping ? Snap(v) : v;
                };
            });

        /// <summary>Random XY offsets from the start localPosition, about vibrato per second, each turning
        /// 180° ± randomness from the last; fades to nothing if fadeOut; ends on the start position.</summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full) =>
            Tw(t, duration, rel =>
            {
                var a = t.localPosition;
                int n = vibrato <= 0 ? 1 : Math.Clamp((int)MathF.Round(duration * vibrato), 2, 20000);
                var pts = new Vector3[n + 1];
                pts[0] = pts[n] = new Vector3(0f, 0f, 0f);
                float angle = UnityEngine.Random.Range(0f, 360f);
                for (int i = 1; i < n; i++)
                {
                    float s = fadeOut ? strength * (1f - (float)i / n) : strength;
                    float rad = angle * MathF.PI / 180f;
                    pts[i] = new Vector3(MathF.Cos(rad) * s, MathF.Sin(rad) * s, 0f);
                    angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
                }
                return p =>
                {
                    float x = Math.Clamp(p, 0f, 1f) * n;
                    int k = Math.Min((int)x, n - 1);
                    var v = Add(a, L(pts[k], pts[k + 1], x - k));
                    t.localPosition = snapping ? Snap(v) : v;
                };
            });

        // ---- UI, renderers, materials ----
        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration) =>
            Tw(t, duration, rel =>
            {
                var a = t.anchoredPosition;
                var b = rel ? new Vector2(a.x + endValue.x, a.y + endValue.y) : endValue;
                return p => t.anchoredPosition = L(a, b, p);
            });

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) =>
            Tw(g, duration, rel => { float a = g.alpha, b = rel ? a + endValue : endValue; return p => g.alpha = L(a, b, p); });

        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration) =>
            Tw(r, duration, rel =>
            {
                var a = r.color;
                var b = rel ? new Color(a.r + endValue.r, a.g + endValue.g, a.b + endValue.b, a.a + endValue.a) : endValue;
                return p => r.color = L(a, b, p);
            });

        public static Tweener DOFillAmount(this UnityEngine.UI.Image img, float endValue, float duration) =>
            Tw(img, duration, rel => { float a = img.fillAmount, b = rel ? a + endValue : endValue; return p => img.fillAmount = L(a, b, p); });

        public static Tweener DOFloat(this Material m, float endValue, string property, float duration) =>
            m.DOFloat(endValue, Shader.PropertyToID(property), duration);

        public static Tweener DOFloat(this Material m, float endValue, int propertyId, float duration) =>
            Tw(m, duration, rel =>
            {
                float a = m.GetFloat(propertyId), b = rel ? a + endValue : endValue;
                return p => m.SetFloat(propertyId, L(a, b, p));
            });

        // ---- Kill helpers: top-level tweens whose target is exactly this object ----
        public static int DOKill(this Component target, bool complete = false) => DOTween.KillTarget(target, complete);
        public static int DOKill(this Material target, bool complete = false) => DOTween.KillTarget(target, complete);
    }
}
