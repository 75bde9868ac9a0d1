/*
 * Moves a pooled effect under a target transform and later returns it to the parent it came from.
 * The first attach records that pool parent and the effect's starting local position as its
 * offset; Remove deactivates the effect and reparents it back.
 */
using UnityEngine;

public class AttachedEffect : MonoBehaviour
{
	private Transform poolParent;
	private bool isAttached;
	private Vector3 offset;
	private bool hasOffset;

	public void AttachTo(Transform target, bool isOnSamePosition = false)
	{
		// Recorded only on the first attach, so re-attaching keeps the pool parent instead of the
		// previous target.
		if (!isAttached)
		{
			poolParent = transform.parent;
			isAttached = true;
		}
		if (!hasOffset)
		{
			offset = transform.localPosition;
			hasOffset = true;
		}

		transform.SetParent(target, false);
		transform.localPosition = isOnSamePosition ? Vector3.zero : offset;
		transform.localRotation = Quaternion.identity;
	}

	public void Remove()
	{
		gameObject.SetActive(false);
		if (isAttached)
		{
			transform.SetParent(poolParent, false);
			isAttached = false;
		}
	}
}
