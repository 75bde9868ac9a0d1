// Replacement for DOTween (DG.Tweening): the standard easing formulas.
using System;

namespace DG.Tweening
{
	internal static class EaseCurves
	{
		/// <summary>
		/// Back and elastic curves always use these fixed constants, whereas the real DOTween lets
		/// SetEase set overshoot, amplitude and period for each tween.
		/// </summary>
		const float C1 = 1.70158f, C2 = C1 * 1.525f, C3 = C1 + 1f;
		const float C4 = (float)(2 * Math.PI / 3), C5 = (float)(2 * Math.PI / 4.5);
		const float PI = (float)Math.PI;

		internal static float Evaluate(Ease ease, float t)
		{
			if (t <= 0f) return 0f;
			if (t >= 1f) return 1f;
			return Raw(ease, t);
		}

		static float Pow(float x, float p) { return (float)Math.Pow(x, p); }
		static float Sqrt(float x) { return (float)Math.Sqrt(Math.Max(0f, x)); }

		static float Raw(Ease ease, float t)
		{
			switch (ease) {
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - (float)Math.Cos(t * PI / 2f);
				case Ease.OutSine: return (float)Math.Sin(t * PI / 2f);
				case Ease.InOutSine: return -((float)Math.Cos(PI * t) - 1f) / 2f;
				case Ease.InQuad: return t * t;
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - Pow(-2f * t + 2f, 2) / 2f;
				case Ease.InCubic: return t * t * t;
				case Ease.OutCubic: return 1f - Pow(1f - t, 3);
				case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Pow(-2f * t + 2f, 3) / 2f;
				case Ease.InQuart: return Pow(t, 4);
				case Ease.OutQuart: return 1f - Pow(1f - t, 4);
				case Ease.InOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - Pow(-2f * t + 2f, 4) / 2f;
				case Ease.InQuint: return Pow(t, 5);
				case Ease.OutQuint: return 1f - Pow(1f - t, 5);
				case Ease.InOutQuint: return t < 0.5f ? 16f * Pow(t, 5) : 1f - Pow(-2f * t + 2f, 5) / 2f;
				case Ease.InExpo: return Pow(2f, 10f * t - 10f);
				case Ease.OutExpo: return 1f - Pow(2f, -10f * t);
				case Ease.InOutExpo: return t < 0.5f ? Pow(2f, 20f * t - 10f) / 2f : (2f - Pow(2f, -20f * t + 10f)) / 2f;
				case Ease.InCirc: return 1f - Sqrt(1f - t * t);
				case Ease.OutCirc: return Sqrt(1f - Pow(t - 1f, 2));
				case Ease.InOutCirc: return t < 0.5f ? (1f - Sqrt(1f - Pow(2f * t, 2))) / 2f : (Sqrt(1f - Pow(-2f * t + 2f, 2)) + 1f) / 2f;
				case Ease.InElastic: return -Pow(2f, 10f * t - 10f) * (float)Math.Sin((t * 10f - 10.75f) * C4);
				case Ease.OutElastic: return Pow(2f, -10f * t) * (float)Math.Sin((t * 10f - 0.75f) * C4) + 1f;
				case Ease.InOutElastic: return t < 0.5f
					? -(Pow(2f, 20f * t - 10f) * (float)Math.Sin((20f * t - 11.125f) * C5)) / 2f
					: Pow(2f, -20f * t + 10f) * (float)Math.Sin((20f * t - 11.125f) * C5) / 2f + 1f;
				case Ease.InBack: return C3 * t * t * t - C1 * t * t;
				case Ease.OutBack: return 1f + C3 * Pow(t - 1f, 3) + C1 * Pow(t - 1f, 2);
				case Ease.InOutBack: return t < 0.5f
					? Pow(2f * t, 2) * ((C2 + 1f) * 2f * t - C2) / 2f
					: (Pow(2f * t - 2f, 2) * ((C2 + 1f) * (t * 2f - 2f) + C2) + 2f) / 2f;
				case Ease.InBounce: return 1f - OutBounce(1f - t);
				case Ease.OutBounce: return OutBounce(t);
				case Ease.InOutBounce: return t < 0.5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
				default: return 1f - (1f - t) * (1f - t);
			}
		}

		static float OutBounce(float t)
		{
			const float n = 7.5625f, d = 2.75f;
			if (t < 1f / d) return n * t * t;
			if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
			if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}
	}
}
