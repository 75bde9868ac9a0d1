/*
 * Shows a newly found artifact's name and icon for 2.5 seconds, popping in over half a second and
 * shrinking away from the two-second mark. It starts itself when enabled, and restarts when given
 * a new artifact while playing so the text follows it.
 */
using DG.Tweening;
using UnityEngine;

public class NewArtifactEffect : VisualEffect
{
	public tk2dTextMesh nameText;
	public tk2dSprite iconSprite;

	private Artifact artifact;

	protected override float Duration { get { return 2.5f; } }

	public void AssignArtifact(Artifact artifact)
	{
		this.artifact = artifact;
		if (IsPlaying)
		{
			PlayEffect();
		}
	}

	private void OnEnable()
	{
		// PlayEffect sets the playing flag before activating the object, so the enable it causes
		// does not start a second play.
		if (!IsPlaying)
		{
			PlayEffect();
		}
	}

	protected override void AddTweens(Sequence sequence)
	{
		if (artifact != null)
		{
			nameText.text = artifact.Name;
			iconSprite.SetSprite(artifact.Icon);
		}

		transform.localScale = Vector3.zero;
		sequence.Insert(0f, transform.DOScale(baseScale, 0.5f).SetEase(Ease.OutBack));
		sequence.Insert(2f, transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InCubic));
	}

	protected override void OnFinished()
	{
		transform.localScale = baseScale;
		base.OnFinished();
	}
}
