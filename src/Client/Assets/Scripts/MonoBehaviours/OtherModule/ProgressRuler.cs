/*
 * Draws a vertical ruler of pooled "<n>M" labels, ordered oldest first with the current value
 * last. Code here reads the ruler's current position from the last entry. SetProgress rebuilds up
 * to numberOfMetrics labels ending at the given value. Older labels are smaller and more
 * transparent, every 50th label takes bossColor and every other 10th takes miniBossColor.
 * MoveRulerForward needs that list to be non-empty. It adds labels above the current one, tweens
 * the ruler down one step per label, and shrinks and fades the labels it passes. When the sequence
 * ends it deactivates the oldest labels until numberOfMetrics remain.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
/// <summary>
/// ProgressRuler.cs
/// </summary>
public class ProgressRuler : MonoBehaviour
{
	#region Members

	private const string METRIC_UNIT = "M";

	private static Vector3 CURRENT_PROGRESS_SCALE = new Vector3(1.0f, 1.0f, 1.0f);
	private static Vector3 PAST_PROGRESS_SCALE = new Vector3(0.6f, 0.6f, 0.6f);

	public tk2dTextMesh textPrefab;
	public int numberOfMetrics;
	public Color normalColor;
	public Color miniBossColor;
	public Color bossColor;

	private Transform thisTransform;
	private tk2dTextMesh[] metricsText;
	private float distancePerMetric;
	private int currentProgress = 1;

	private Sequence sequence;

    private ObjectPool _rulerTextPool;
    private ObjectPool RulerTextPool
    {
        get
        {
            if (_rulerTextPool == null)
            {
                _rulerTextPool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("ProgressRulerText");
            }

            return _rulerTextPool;
        }
    }

    private List<tk2dTextMesh> rulerTextList = new List<tk2dTextMesh>();

    #endregion Members

    #region Unity lifecycle
    void Awake()
	{
		thisTransform = transform;

		// The vertical spacing between consecutive labels, and the distance the ruler moves per
		// step.
		distancePerMetric = MonoSingleton<GameManager>.Instance.distancePerProgress;

		thisTransform.ClearChildren();
	}

	#endregion Unity lifecycle

	#region Public methods

	public void SetProgress(int progress)
	{
		currentProgress = progress;

		float initialY;

		// On a rebuild the new current label takes the height of the previous current label, so
		// the ruler does not jump.
		if (rulerTextList.Count == 0)
		{
			initialY = thisTransform.position.y;
		}
		else
		{
			initialY = rulerTextList[rulerTextList.Count - 1].transform.position.y;
		}

        foreach (tk2dTextMesh rulerText in rulerTextList)
        {
            rulerText.gameObject.SetActive(false);
        }
        rulerTextList.Clear();

        for (int i = 0; i < numberOfMetrics; i++)
		{
			// With numberOfMetrics 5 and progress 7 the labels read 3, 4, 5, 6, 7. With progress
			// 2, the values -2 and -1 are skipped and only 0, 1, 2 are drawn.
			int textProgress = currentProgress + i - numberOfMetrics + 1;

			if (textProgress < 0)
			{
				continue;
			}

			tk2dTextMesh newRulerText = RulerTextPool.RequestObject().GetComponent<tk2dTextMesh>();
			newRulerText.SetText(GetProgressText(textProgress), false);

			// 0 also passes this test, so label 0 takes bossColor.
			if (textProgress % 50 == 0)
			{
				newRulerText.color = bossColor;
			}
			else if (textProgress % 10 == 0)
			{
				newRulerText.color = miniBossColor;
			}
			else
			{
				newRulerText.color = normalColor;
			}

			newRulerText.transform.localPosition = Vector3.zero;
			// The current label sits at initialY and each earlier one is one spacing lower.
			newRulerText.transform.SetPositionY((i - numberOfMetrics + 1) * distancePerMetric + initialY);
			// With 5 metrics the alphas run 0.2, 0.4 up to 1.0. When low values are skipped, the
			// first drawn label keeps its slot's alpha.
			newRulerText.SetAlpha((i + 1.0f) / (float)numberOfMetrics);

			newRulerText.scale = PAST_PROGRESS_SCALE;

            newRulerText.gameObject.SetActive(true);

			rulerTextList.Add(newRulerText);
		}

		// An empty list here, for example with numberOfMetrics 0 or a negative progress, makes
		// this index throw.
		tk2dTextMesh currentMetricText = rulerTextList[rulerTextList.Count - 1];

		currentMetricText.scale = CURRENT_PROGRESS_SCALE;
	}

	public void MoveRulerForward(int moveProgress = 1, float tweenDuration = 1f)
	{
		if (moveProgress <= 0)
		{
			return;
		}

		// For example, moving 4 steps in 1 second gives 0.25 s per step.
		float singleTweenDuration = tweenDuration / moveProgress;

		float initialY = rulerTextList[rulerTextList.Count - 1].transform.position.y;

		// The count is captured before new labels are added; the alpha formula uses it to handle
		// lists shorter than numberOfMetrics.
		int rulerTextListCount = rulerTextList.Count;

		sequence = DOTween.Sequence();
		sequence.SetEase(Ease.InOutSine);

		// The ruler moves down by the whole distance over the full duration, while labels are
		// placed one spacing above the current one.
		sequence.Append(thisTransform.DOMoveY(-distancePerMetric * moveProgress, tweenDuration).SetRelative());

		for (int i = 0; i < moveProgress; i++)
		{
			int textProgress = currentProgress + i + 1;
			tk2dTextMesh newRulerText = RulerTextPool.RequestObject().GetComponent<tk2dTextMesh>();
			newRulerText.SetText(GetProgressText(textProgress), false);

			newRulerText.transform.localPosition = Vector3.zero;
			newRulerText.transform.SetPositionY((i + 1) * distancePerMetric + initialY);
			newRulerText.SetAlpha(1f);

			newRulerText.scale = CURRENT_PROGRESS_SCALE;

            newRulerText.gameObject.SetActive(true);

			if (textProgress % 50 == 0)
			{
				newRulerText.color = bossColor;
			}
			else if (textProgress % 10 == 0)
			{
				newRulerText.color = miniBossColor;
			}
			else
			{
				newRulerText.color = normalColor;
			}

			rulerTextList.Add(newRulerText);
		}

		for (int i = 0; i < moveProgress; i++)
		{
			// This covers the old current label and every new label except the last. With 2 steps,
			// the old current shrinks during 0 to 0.5 s and the first new label during 0.5 to 1 s,
			// while the final label stays at full size.
			tk2dTextMesh textMesh = rulerTextList[rulerTextList.Count - moveProgress + i - 1];

			sequence.Insert(singleTweenDuration * i, textMesh.DOToScale(PAST_PROGRESS_SCALE, singleTweenDuration));
		}

		for (int i = 0; i < rulerTextList.Count; i++)
		{
			// With a full list of 5 and 2 steps (7 labels), the alphas are 0, 0, 0.2, 0.4, 0.6,
			// 0.8, 1. The older labels fade out and the rest match SetProgress.
			float destAlpha = (i - moveProgress + 1f + (numberOfMetrics - rulerTextListCount)) / numberOfMetrics;
			destAlpha = Mathf.Clamp01(destAlpha);

			// The delay is clamped into the sequence's length, and the duration is clamped so each
			// fade ends by tweenDuration.
			float alphaTweenDelay = (i - numberOfMetrics) * 1f / moveProgress;
			alphaTweenDelay = Mathf.Clamp(alphaTweenDelay, 0f, tweenDuration);

			float alphaTweenDuration = i * singleTweenDuration;
			alphaTweenDuration = Mathf.Clamp(alphaTweenDuration, 0f, tweenDuration - alphaTweenDelay);

			sequence.Insert(alphaTweenDelay, rulerTextList[i].DOToAlpha(destAlpha, alphaTweenDuration));
		}

		sequence.AppendCallback(() =>
		{
			// The list is trimmed only when the sequence finishes. currentProgress below advances
			// at once.
			while (rulerTextList.Count > numberOfMetrics)
			{
                rulerTextList[0].gameObject.SetActive(false);
                rulerTextList.Remove(rulerTextList[0]);
			}
		});

		currentProgress += moveProgress;
	}
	#endregion Public methods

	#region Private methods

	private string GetProgressText(int progress)
	{
		// For example, 12 becomes "12M".
		return progress + METRIC_UNIT;
	}

	#endregion Private methods
}
