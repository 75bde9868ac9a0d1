/*
 * A Unity component holding an amount and two effect references, with no methods.
 */
using UnityEngine;

public class RelicParticle : MonoBehaviour
{
    public int amount;
    public ExplosionParticle explosionParticle;
    public AttachedEffect attachedEffect;
}
