using UnityEngine;

///
/// A scripted crab that is not a Creature: the Colossal Crab (and its crablings) and the charger crab.
/// It hits each monster it meets once; a damage of zero kills the monster outright.
///
public class SpecialCreature : MonoBehaviour {
	public double damage;
	public bool disableAfterCollision = true;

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
