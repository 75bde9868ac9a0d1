/*
 * Alert badge that can combine child badges. A badge with children shows only when it is switched
 * on itself and at least one child is active; a badge without children shows whenever it is
 * switched on. Children report changes through OnActiveChanged, which makes the parent recheck and
 * raise its own event, so changes travel upward. Each badge also runs a looping punch-scale tween
 * that is moved to the first badge's elapsed time, so the badges pulse together.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class AlertIcon : MonoBehaviour {

	public event Action<bool> OnActiveChanged;

	public List<AlertIcon> childAlertIcons = new List<AlertIcon>();

	public bool IsActive {
		get {
			if (childAlertIcons.Count > 0) {
				return isActiveSelf & HasActiveChild();
			}
			return isActiveSelf;
		}
	}

	private bool isInit = false;
	private bool isActiveSelf = false;

	private Sequence sequence;

	/// <summary>
	/// Shared by all instances as the timing reference. It is cleared when its owner is destroyed,
	/// so the next badge to start becomes the new reference.
	/// </summary>
	private static Sequence firstSequence = null;

	private void Start() {
		Init();
		sequence = DOTween.Sequence();
		sequence.Append(transform.DOPunchScale(Vector3.one * 0.5f, 0.5f, 10, 0))
		.AppendInterval(1f)
		.SetLoops(-1, LoopType.Restart)
		.SetTarget(transform);

		if (firstSequence != null) {
			// Jumps the new loop to the reference's elapsed time so its pulse is in phase.
			sequence.Goto(firstSequence.Elapsed(false), true);
		}
		else {
			firstSequence = sequence;
		}
	}

	private void OnDestroy() {
		if (firstSequence != null && firstSequence == sequence) {
			firstSequence = null;
		}
		sequence.Kill();
	}

	public void Init() {
		if (isInit == true) {
			return;
		}

		for (int i = 0; i < childAlertIcons.Count; i++) {
			childAlertIcons[i].OnActiveChanged += ChildAlertIconActiveChangedHandler;
		}

		isInit = true;
		// The initial self state comes from whether the GameObject starts active.
		isActiveSelf = gameObject.activeSelf;
		if (childAlertIcons.Count > 0) {
			if (isActiveSelf == true) {
				CheckAllChild();
			}
			else {
				SetActiveInternal(isActiveSelf);
			}
		}
		else {
			SetActiveInternal(isActiveSelf);
		}
	}

	public void SetActive(bool active) {
		Init();
		// An unchanged value returns early, so no event fires for a repeated request.
		if (isActiveSelf == active) return;

		isActiveSelf = active;
		if (childAlertIcons.Count > 0) {
			if (active == true) {
				CheckAllChild();
			}
			else {
				SetActiveInternal(active);
			}
		}
		else {
			SetActiveInternal(active);
		}
	}

	private void SetActiveInternal(bool active) {
		gameObject.SetActive(active);
		if (OnActiveChanged != null) {
			OnActiveChanged(active);
		}
	}

	private void ChildAlertIconActiveChangedHandler(bool active) {
		CheckAllChild();
	}

	private void CheckAllChild() {
		Init();
		if (isActiveSelf == true) {
			if (HasActiveChild() == true) {
				SetActiveInternal(true);
			}
			else {
				SetActiveInternal(false);
			}
		}
	}

	private bool HasActiveChild() {
		Init();
		if (childAlertIcons.Count > 0) {
			for (int i = 0; i < childAlertIcons.Count; i++) {
				if (childAlertIcons[i].IsActive == true) {
					return true;
				}
			}
		}
		return false;
	}

	public void AddChild(AlertIcon child) {
		Init();
		if (childAlertIcons.Contains(child)) {
			return;
		}
		child.OnActiveChanged += ChildAlertIconActiveChangedHandler;
		childAlertIcons.Add(child);

		CheckAllChild();
	}

	public void PrestigeReset(bool _directDelete)
	{
		if(_directDelete)
		{
			childAlertIcons.Clear();
		}
		else
		{
			int i = 0;

			// Removes entries whose objects were destroyed. i advances only when nothing was
			// removed, because RemoveAt shifts the next item into slot i.
			while(i < childAlertIcons.Count)
			{
				//LET GO destroyed objects in childAlertIcons
				if(childAlertIcons[i] == null)
				{
					childAlertIcons.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}
		}

		CheckAllChild();
	}
}
