/*
 * Spreads one value, clamped to 0–1, across several progress bars. Each bar owns an equal slice of
 * the range, and bar 0 owns the top slice.
 */
using UnityEngine;

public class tk2dUIMultipleProgressBar : MonoBehaviour {
	public tk2dUIProgressBar[] progressBars;

	// Value
	[SerializeField] private float percent = 0.0f;
	
	private void Start() {
		// Applies the serialized value when play starts, so the bars match it.
		Value = percent; // force set of value
	}

	public float Value {
		get { return percent; }
		set {
			percent = Mathf.Clamp(value, 0.0f, 1.0f);
			if (Application.isPlaying == true) {
				for (int i = 0; i < progressBars.Length; i++) {
					// With 4 bars, bar 0 spans 0.75–1 and bar 3 spans 0–0.25. A value of 0.8 fills
					// bars 1 to 3 and sets bar 0 to 0.2.
					float rangeMin_i = 1.0f - ((float)i) * 1.0f / ((float)progressBars.Length) - 1.0f / ((float)progressBars.Length);
					float rangeMax_i = 1.0f - ((float)i) * 1.0f / ((float)progressBars.Length);

					if (percent >= rangeMax_i) {
						progressBars[i].Value = 1.0f;
					} else if (percent <= rangeMin_i) {
						progressBars[i].Value = 0.0f;
					} else {
						progressBars[i].Value = Mathf.InverseLerp(rangeMin_i, rangeMax_i, percent);
					}
				}
			}
		}
	}
}
