// Replacement for DOTween (DG.Tweening): the static entry point and the hidden object that runs the tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static DOTweenRunner runner;
		static bool hadRunner;

		public static Sequence Sequence()
		{
			return Register(new Sequence());
		}

		public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			return Register(new ValueTweener<float>(getter, setter, endValue, duration, (a, c, e) => a + c * e, (b, a) => b - a));
		}

		public static Tweener To(Func<double> getter, Action<double> setter, double endValue, float duration)
		{
			return Register(new ValueTweener<double>(getter, setter, endValue, duration, (a, c, e) => a + c * e, (b, a) => b - a));
		}

		public static Tweener To(Func<int> getter, Action<int> setter, int endValue, float duration)
		{
			return Register(new ValueTweener<int>(getter, setter, endValue, duration, (a, c, e) => a + (int)Math.Round(c * e), (b, a) => b - a));
		}

		public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
		{
			return Register(ForVector3(getter, setter, endValue, duration));
		}

		// Reveals the end text character by character over the start text.
		public static Tweener To(Func<string> getter, Action<string> setter, string endValue, float duration)
		{
			return Register(new ValueTweener<string>(getter, setter, endValue ?? string.Empty, duration, RevealText, (b, a) => b));
		}

		public static Tweener ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration)
		{
			return To(() => getter().a, a => { Color c = getter(); c.a = a; setter(c); }, endValue, duration);
		}

		public static int Kill(object targetOrId, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in Matching(targetOrId)) {
				t.KillTween(complete);
				n++;
			}
			return n;
		}

		public static int KillAll(bool complete = false)
		{
			CheckRunner();
			Tween[] all = tweens.ToArray();
			foreach (Tween t in all) {
				if (t.active && t.parent == null) t.KillTween(complete);
			}
			tweens.Clear();
			return all.Length;
		}

		public static int Complete(object targetOrId)
		{
			int n = 0;
			foreach (Tween t in Matching(targetOrId)) {
				if (t.loops < 0) continue;
				t.Complete();
				n++;
			}
			return n;
		}

		public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
		{
			foreach (Tween t in Matching(targetOrId)) {
				if (!t.complete && (!alsoCheckIfIsPlaying || t.playing)) return true;
			}
			return false;
		}

		internal static ValueTweener<Vector3> ForVector3(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
		{
			return new ValueTweener<Vector3>(getter, setter, endValue, duration, (a, c, e) => a + c * e, (b, a) => b - a);
		}

		static string RevealText(string start, string end, float e)
		{
			start = start ?? string.Empty;
			int n = (int)Math.Round(end.Length * Math.Max(0f, Math.Min(1f, e)));
			return end.Substring(0, n) + (start.Length > n ? start.Substring(n) : string.Empty);
		}

		internal static T Register<T>(T tween) where T : Tween
		{
			CheckRunner();
			if (runner == null) {
				GameObject go = new GameObject("[DOTween]");
				runner = go.AddComponent<DOTweenRunner>();
				UnityEngine.Object.DontDestroyOnLoad(go);
				hadRunner = true;
			}
			tweens.Add(tween);
			return tween;
		}

		// The hidden object is gone after the engine is reset: its tweens go with it.
		static void CheckRunner()
		{
			if (hadRunner && runner == null) {
				foreach (Tween t in tweens) t.KillNow();
				tweens.Clear();
				hadRunner = false;
				runner = null;
			}
		}

		static List<Tween> Matching(object targetOrId)
		{
			CheckRunner();
			List<Tween> found = new List<Tween>();
			if (targetOrId == null) return found;
			foreach (Tween t in tweens) {
				if (!t.active || t.parent != null) continue;
				if (ReferenceEquals(t.target, targetOrId) || (t.id != null && t.id.Equals(targetOrId))) found.Add(t);
			}
			return found;
		}

		internal static void Fire(TweenCallback callback)
		{
			if (callback == null) return;
			try {
				callback();
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}

		internal static bool TargetDestroyed(Tween t)
		{
			UnityEngine.Object o = (t.target ?? t.id) as UnityEngine.Object;
			return !ReferenceEquals(o, null) && o == null;
		}

		internal static void Update(DOTweenRunner from, float deltaTime)
		{
			if (from != runner) return;
			foreach (Tween t in tweens.ToArray()) {
				if (!t.active || t.parent != null) continue;
				if (TargetDestroyed(t)) {
					t.KillNow();
					continue;
				}
				if (!t.playing) continue;
				try {
					t.GotoTime(t.time + deltaTime, true);
				} catch (Exception e) {
					Debug.LogWarning("DOTween: a tween was killed after an error: " + e.Message);
					t.KillNow();
				}
			}
			tweens.RemoveAll(t => !t.active || t.parent != null);
		}
	}

	internal sealed class DOTweenRunner : MonoBehaviour
	{
		void Update()
		{
			// Every tween advances here on scaled Time.deltaTime in Update, while the real DOTween
			// can also run a tween in late or fixed update or on unscaled time.
			DOTween.Update(this, Time.deltaTime);
		}
	}
}
