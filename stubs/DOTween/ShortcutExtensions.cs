// Replacement for DOTween (DG.Tweening): the Transform and Camera shortcuts the game uses.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static readonly System.Random shakeRandom = new System.Random();

		static Tweener Move(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snapping)
		{
			Action<Vector3> setter = snapping ? v => set(new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z))) : set;
			return DOTween.Register(DOTween.ForVector3(get, setter, end, duration)).SetTarget(t);
		}

		static Tweener Axis(Transform t, Func<float> get, Action<float> set, float end, float duration, bool snapping)
		{
			Action<float> setter = snapping ? v => set(Mathf.Round(v)) : set;
			return DOTween.To(get, setter, end, duration).SetTarget(t);
		}

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Move(target, () => target.position, v => target.position = v, endValue, duration, snapping);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Axis(target, () => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration, snapping);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Axis(target, () => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration, snapping);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return Move(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Axis(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, snapping);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Axis(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, snapping);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Move(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration, mode);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration, mode);
		}

		static Tweener Rotate(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, RotateMode mode)
		{
			// Modes other than Fast tween the Euler angles straight to the given values, so
			// WorldAxisAdd and LocalAxisAdd do not add a rotation around an axis as the real
			// DOTween does.
			ValueTweener<Vector3> tw = DOTween.ForVector3(get, set, end, duration);
			// Fast takes the shortest way to an absolute angle.
			if (mode == RotateMode.Fast) {
				tw.adjustEnd = (s, e) => tw.relative ? e : new Vector3(s.x + Wrap(e.x - s.x), s.y + Wrap(e.y - s.y), s.z + Wrap(e.z - s.z));
			}
			return DOTween.Register(tw).SetTarget(t);
		}

		static float Wrap(float d)
		{
			d %= 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return d;
		}

		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			return Punch(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);
		}

		public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
		{
			// The snapping argument is ignored here, unlike the real DOTween, which rounds each
			// position it sets to whole values.
			return Punch(target, () => target.localPosition, v => target.localPosition = v, punch, duration, vibrato, elasticity);
		}

		// A decaying oscillation towards punch that ends where it started.
		static Tweener Punch(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 punch, float duration, int vibrato, float elasticity)
		{
			ValueTweener<Vector3> tw = DOTween.ForVector3(get, set, Vector3.zero, duration);
			tw.ease = Ease.Linear;
			tw.eval = (s, c, e) => {
				if (e >= 1f || e <= 0f) return s;
				float f = Mathf.Sin(e * Mathf.PI * Mathf.Max(1, vibrato)) * (1f - e);
				if (f < 0f) f *= Mathf.Clamp01(elasticity);
				return s + punch * f;
			};
			return DOTween.Register(tw).SetTarget(t);
		}

		public static Tweener DOShakePosition(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
		{
			Transform t = target.transform;
			ValueTweener<Vector3> tw = DOTween.ForVector3(() => t.localPosition, v => t.localPosition = v, Vector3.zero, duration);
			tw.ease = Ease.Linear;
			// vibrato and randomness are ignored: a new random offset on each axis is picked every
			// frame, unlike the real DOTween, which uses them for the number and direction of
			// shakes.
			tw.eval = (s, c, e) => {
				if (e >= 1f || e <= 0f) return s;
				float k = fadeOut ? 1f - e : 1f;
				return s + new Vector3(strength.x * Rnd(), strength.y * Rnd(), strength.z * Rnd()) * k;
			};
			return DOTween.Register(tw).SetTarget(target);
		}

		static float Rnd()
		{
			return (float)(shakeRandom.NextDouble() * 2.0 - 1.0);
		}

		// Moves through the waypoints (in local space), starting from where the transform is.
		public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			// pathMode, resolution and gizmoColor are ignored here; the real DOTween uses them for
			// orientation, curve sampling and an editor gizmo.
			Vector3[] waypoints = (Vector3[])path.Clone();
			Vector3 end = waypoints.Length > 0 ? waypoints[waypoints.Length - 1] : Vector3.zero;
			ValueTweener<Vector3> tw = DOTween.ForVector3(() => target.localPosition, v => target.localPosition = v, end, duration);
			tw.eval = (s, c, e) => PathPoint(s, waypoints, pathType == PathType.CatmullRom, e);
			return DOTween.Register(tw).SetTarget(target);
		}

		static Vector3 PathPoint(Vector3 start, Vector3[] waypoints, bool curved, float e)
		{
			int n = waypoints.Length;
			if (n == 0) return start;
			Func<int, Vector3> at = i => i <= 0 ? start : waypoints[Math.Min(i, n) - 1];
			float total = 0f;
			for (int i = 0; i < n; i++) total += Vector3.Distance(at(i), at(i + 1));
			if (e <= 0f) return start;
			if (e >= 1f || total <= 0f) return waypoints[n - 1];
			float dist = e * total;
			int seg = 0;
			float len = Vector3.Distance(at(0), at(1));
			while (dist > len && seg < n - 1) {
				dist -= len;
				seg++;
				len = Vector3.Distance(at(seg), at(seg + 1));
			}
			float u = len > 0f ? Mathf.Clamp01(dist / len) : 1f;
			Vector3 p1 = at(seg), p2 = at(seg + 1);
			if (!curved) return Vector3.Lerp(p1, p2, u);
			Vector3 p0 = seg > 0 ? at(seg - 1) : p1, p3 = seg + 2 <= n ? at(seg + 2) : p2;
			float u2 = u * u, u3 = u2 * u;
			return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
		}

		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		public static int DOComplete(this Component target)
		{
			return DOTween.Complete(target);
		}
	}
}
