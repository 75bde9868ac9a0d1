/*
 * Picks up drops when the player taps and keeps a list of drops that are alive. Start subscribes
 * to the input manager's tap event. Each tap queries a circle of pickUpRadius around the point
 * against dropsLayerMask, then tells each hit Drop to pick itself up. AddDrop and RemoveDrop keep
 * the list, and KillAllActive kills every entry and then empties it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DropsManager : MonoSingleton<DropsManager>
{
	public LayerMask dropsLayerMask ;
	public float pickUpRadius;
	public float explosionForce = 1000f;
	public float explosionForceVariance = 200f;

	#region Private Member Variables

	private List<Drop> allActiveDrops = new List<Drop>();
	/// <summary>
	/// Reused buffer, so no array is allocated on each tap. Any hits beyond 100 are dropped.
	/// </summary>
	private Collider2D[] dropsCollider = new Collider2D[100]; // Has to be an array due to Unity API (They don't have List option);

	#endregion

	#region Initialization
	private void Start()
	{
		MonoSingleton<InputManager>.Instance.OnTap += OnTapHandler;
	}

	private void OnTapHandler(Vector3 tapPosition)
	{
		Vector2 point = new Vector2(tapPosition.x, tapPosition.y);
		// Only colliders with depth between -1 and 1 are counted.
		int count = Physics2D.OverlapCircleNonAlloc(point, pickUpRadius, dropsCollider, dropsLayerMask.value, -1f, 1f);

		for (int ii = 0; (ii < count) && (ii < dropsCollider.Length); ii++)
		{
			// Each hit collider must carry a Drop component, or GetComponent returns null and this
			// line throws.
			dropsCollider[ii].GetComponent<Drop>().PickUp (tapPosition);
			// Clears the slot so the buffer holds no reference to a drop after it is picked up.
			dropsCollider[ii] = null;
		}
	}
	#endregion

	#region Drop Management

	public void AddDrop(Drop drop)
	{
		if (!allActiveDrops.Contains(drop))
		{
			allActiveDrops.Add(drop);
		}
	}

	public void RemoveDrop(Drop drop)
	{
		if (allActiveDrops.Contains(drop))
		{
			allActiveDrops.Remove(drop);
		}
	}

	public void KillAllActive()
	{
		// Loops over a snapshot, so changes to the list during Kill do not break the loop.
		Drop[] drops = allActiveDrops.ToArray();

		foreach(Drop drop in drops)
		{
			drop.Kill();
		}

		allActiveDrops.Clear();
    }

	#endregion

	public float GetExplosionForce()
	{
		// Random.Range with floats includes both ends, so the defaults give a force from 800 to
		// 1200.
		return explosionForce + UnityEngine.Random.Range (-explosionForceVariance, explosionForceVariance);
	}

}
