using UnityEngine;

// A flying relic; carries the relics it is worth.
public class RelicParticle : MonoBehaviour
{
    public int amount;
    public ExplosionParticle explosionParticle;
    public AttachedEffect attachedEffect;
}
