/*
 * Applies a special creature's collision to a monster: damages it, or kills it outright when
 * damage is 0 or less. It then plays the hit effect, shakes the camera and may deactivate itself.
 */
using UnityEngine;

public class SpecialCreature : MonoBehaviour {
	public double damage;
	public bool disableAfterCollision = true;

	/// <summary>
	/// The last monster hit, so repeated collisions with it do nothing; cleared on enable so a
	/// reused object starts fresh.
	/// </summary>
	private Monster hitMonster;

	private void OnEnable() {
		Init();
	}

	public void Init() {
		hitMonster = null;
	}

	public void CollideWithMonster(Monster monster) {
		if (monster == null || monster == hitMonster) {
			return;
		}

		// When the damage or kill call returns false, nothing else happens and the monster is not
		// remembered.
		bool isHit = damage > 0d ? monster.ReceiveDamage(damage) : monster.Kill();
		if (!isHit) {
			return;
		}

		hitMonster = monster;
		MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Creature_Hit, transform.position);
		MonoSingleton<GameManager>.Instance.ShakeCamera();

		if (disableAfterCollision) {
			gameObject.SetActive(false);
		}
	}
}
