// Replacement for DOTween (DG.Tweening): chained settings, each returning its receiver.
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		// Like DOTween's own, killing a null tween does nothing.
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t != null) t.KillTween(complete);
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			t.curve = null;
			return t;
		}

		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
		{
			t.curve = animCurve;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = Mathf.Max(0f, delay);
			return t;
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			t.loops = loops < 0 ? -1 : Mathf.Max(1, loops);
			t.loopType = loopType;
			return t;
		}

		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
		{
			t.relative = isRelative;
			return t;
		}

		public static T SetId<T>(this T t, object id) where T : Tween
		{
			t.id = id;
			return t;
		}

		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			t.target = target;
			return t;
		}

		// Pooling of tween objects does not matter here.
		public static T SetRecyclable<T>(this T t, bool recyclable = true) where T : Tween
		{
			return t;
		}

		public static T From<T>(this T t) where T : Tweener
		{
			t.isFrom = true;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t.active) t.playing = true;
			return t;
		}

		// Orientation along a path is only visual; accepted and ignored.
		public static Tweener SetLookAt(this Tweener t, float lookAhead, Vector3? forwardDirection = null, Vector3? up = null)
		{
			return t;
		}
	}
}
