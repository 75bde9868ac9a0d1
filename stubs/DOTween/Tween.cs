// Replacement for DOTween (DG.Tweening): tweens, tweeners and sequences running over game time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal object id, target;
		internal float delay, duration;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal AnimationCurve curve;
		internal bool relative, isFrom;
		/// <summary>
		/// Only a completion callback is kept, while the real DOTween also offers start, play,
		/// update, step-complete, kill and other callbacks.
		/// </summary>
		internal TweenCallback onComplete;
		internal Sequence parent;
		internal bool active = true, playing = true, started, complete;
		internal float time;
		internal const float Epsilon = 0.0001f;

		internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : delay + duration * Math.Max(loops, 1); } }

		internal float EaseValue(float t)
		{
			return curve != null ? curve.Evaluate(t) : EaseCurves.Evaluate(ease, t);
		}

		internal abstract void Startup();
		internal abstract void Render(int loop, float position, bool callbacks);

		internal virtual void Rewind()
		{
			if (!started || !active) return;
			complete = false;
			time = 0f;
			Render(0, 0f, false);
		}

		// Moves to t seconds after the start (delay included).
		internal void GotoTime(float t, bool callbacks)
		{
			if (!active) return;
			if (t < 0f) t = 0f;
			float full = FullDuration;
			if (complete && t >= full - Epsilon) return;
			time = t;
			complete = false;
			if (t < delay - Epsilon) {
				if (started) Render(0, 0f, false);
				return;
			}
			if (!started) { started = true; Startup(); }
			bool done = duration <= 0f || t >= full - Epsilon;
			int loop;
			float p;
			if (done) {
				loop = loops < 0 ? 0 : Math.Max(loops, 1) - 1;
				p = duration;
			} else {
				float d = Math.Max(0f, t - delay);
				loop = (int)((d + Epsilon) / duration);
				p = Math.Max(0f, d - loop * duration);
			}
			Render(loop, p, callbacks);
			if (!active || !done) return;
			complete = true;
			if (callbacks) DOTween.Fire(onComplete);
			// A finished top-level tween is always killed here, whereas the real DOTween keeps it
			// alive when autokill is turned off.
			if (parent == null) KillTween();
		}

		internal virtual void KillNow()
		{
			active = false;
			playing = false;
		}

		internal void KillTween(bool complete = false)
		{
			if (!active) return;
			if (complete) Complete();
			KillNow();
		}

		public void Complete()
		{
			if (!active || loops < 0) return;
			// A nested tween completes its whole parent sequence here, whereas the real DOTween
			// ignores control calls on a tween nested in a sequence.
			if (parent != null) { parent.Complete(); return; }
			bool was = this.complete;
			// Sequence callbacks and nested completion callbacks never fire during this jump,
			// while the real Complete can fire them through its withCallbacks argument.
			GotoTime(FullDuration, false);
			if (!was && this.complete) DOTween.Fire(onComplete);
			KillNow();
		}

		public void Goto(float to, bool andPlay = false)
		{
			if (!active) return;
			if (to < 0f) to = 0f;
			if (delay + to < time) Rewind();
			GotoTime(delay + to, false);
			playing = andPlay;
		}

		public bool IsActive() { return active; }
		public bool IsPlaying() { return active && playing && !complete; }
		public bool IsComplete() { return complete; }

		public float Duration(bool includeLoops = true)
		{
			if (!includeLoops) return duration;
			return loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1);
		}

		public float Elapsed(bool includeLoops = true)
		{
			float d = Math.Max(0f, time - delay);
			if (includeLoops || duration <= 0f) return Math.Min(d, Duration(true));
			if (complete) return duration;
			return d % duration;
		}

		public CustomYieldInstruction WaitForCompletion()
		{
			return new TweenWait(this);
		}

		sealed class TweenWait : CustomYieldInstruction
		{
			readonly Tween tween;
			public TweenWait(Tween tween) { this.tween = tween; }
			public override bool keepWaiting { get { return tween.active && !tween.complete; } }
		}
	}

	public abstract class Tweener : Tween
	{
		internal abstract void Apply(float eased);

		internal override void Render(int loop, float position, bool callbacks)
		{
			float raw = duration > 0f ? position / duration : 1f;
			if (loopType == LoopType.Yoyo && loop % 2 == 1) raw = 1f - raw;
			float e = EaseValue(raw);
			if (loopType == LoopType.Incremental) e += loop;
			Apply(e);
		}
	}

	// lerp(start, change, e) gives the value at eased progress e; sub(end, start) gives the change.
	internal sealed class ValueTweener<T> : Tweener
	{
		readonly Func<T> getter;
		readonly Action<T> setter;
		readonly Func<T, T, float, T> lerp;
		readonly Func<T, T, T> sub;
		readonly T endValue;
		T startValue, changeValue;
		internal Func<T, T, float, T> eval;
		internal Func<T, T, T> adjustEnd;

		internal ValueTweener(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> sub)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = Math.Max(0f, duration);
			this.lerp = lerp;
			this.sub = sub;
		}

		internal override void Startup()
		{
			T current = getter();
			T end = relative ? lerp(current, endValue, 1f) : endValue;
			if (adjustEnd != null) end = adjustEnd(current, end);
			if (isFrom) {
				startValue = end;
				end = current;
			} else {
				startValue = current;
			}
			changeValue = sub(end, startValue);
		}

		internal override void Apply(float eased)
		{
			setter(eval != null ? eval(startValue, changeValue, eased) : lerp(startValue, changeValue, eased));
		}
	}

	public sealed class Sequence : Tween
	{
		sealed class Item
		{
			public float at;
			public Tween tween;
			public TweenCallback callback;
			public bool fired;
		}

		readonly List<Item> items = new List<Item>();
		float lastInsert, lastPosition;
		int currentLoop;

		internal Sequence()
		{
			ease = Ease.Linear;
		}

		void Add(float at, Tween tween, TweenCallback callback)
		{
			if (tween != null) {
				if (!tween.active || tween.parent != null || tween == this) return;
				tween.parent = this;
				lastInsert = at;
				float end = at + tween.FullDuration;
				if (!float.IsInfinity(end)) duration = Math.Max(duration, end);
			} else {
				duration = Math.Max(duration, at);
			}
			int i = items.Count;
			while (i > 0 && items[i - 1].at > at) i--;
			items.Insert(i, new Item { at = at, tween = tween, callback = callback });
		}

		public Sequence Append(Tween t) { Add(duration, t, null); return this; }
		public Sequence Join(Tween t) { Add(lastInsert, t, null); return this; }
		public Sequence Insert(float atPosition, Tween t) { Add(atPosition, t, null); return this; }
		public Sequence AppendInterval(float interval) { duration += Math.Max(0f, interval); return this; }
		public Sequence AppendCallback(TweenCallback callback) { Add(duration, null, callback); return this; }
		public Sequence InsertCallback(float atPosition, TweenCallback callback) { Add(atPosition, null, callback); return this; }

		internal override void Startup() { }

		internal override void Rewind()
		{
			ResetTimeline();
			complete = false;
			time = 0f;
		}

		void ResetTimeline()
		{
			for (int i = items.Count - 1; i >= 0; i--) {
				items[i].fired = false;
				if (items[i].tween != null) items[i].tween.Rewind();
			}
			currentLoop = 0;
			lastPosition = 0f;
		}

		void NextLoop()
		{
			if (loopType == LoopType.Incremental) {
				foreach (Item it in items) {
					it.fired = false;
					if (it.tween != null) { it.tween.started = false; it.tween.complete = false; it.tween.time = 0f; }
				}
				lastPosition = 0f;
			} else {
				int loop = currentLoop;
				ResetTimeline();
				currentLoop = loop;
			}
			currentLoop++;
		}

		internal override void Render(int loop, float position, bool callbacks)
		{
			if (loop < currentLoop || (loop == currentLoop && position < lastPosition)) ResetTimeline();
			while (currentLoop < loop) {
				RunTo(duration, callbacks);
				if (!active) return;
				NextLoop();
			}
			RunTo(position, callbacks);
		}

		void RunTo(float position, bool callbacks)
		{
			lastPosition = position;
			float p = position;
			if (duration > 0f && position < duration && (ease != Ease.Linear || curve != null)) {
				p = EaseValue(position / duration) * duration;
			}
			for (int i = 0; i < items.Count; i++) {
				Item it = items[i];
				if (it.tween != null) {
					float local = p - it.at;
					if (local >= -Epsilon && it.tween.active) RunNested(it.tween, Math.Min(local, it.tween.FullDuration), callbacks);
				} else if (!it.fired && p >= it.at - Epsilon) {
					it.fired = true;
					if (callbacks) DOTween.Fire(it.callback);
				}
				if (!active) return;
			}
		}

		// A nested tween whose object is gone, or whose setter fails, drops out without stopping the sequence.
		static void RunNested(Tween tween, float t, bool callbacks)
		{
			if (DOTween.TargetDestroyed(tween)) {
				tween.KillNow();
				return;
			}
			try {
				tween.GotoTime(t, callbacks);
			} catch (Exception e) {
				Debug.LogWarning("DOTween: a tween in a sequence was killed after an error: " + e.Message);
				tween.KillNow();
			}
		}

		internal override void KillNow()
		{
			base.KillNow();
			foreach (Item it in items) {
				if (it.tween != null) it.tween.KillNow();
			}
		}
	}
}
