using UnityEngine;

// A flying crystal reward.
public class CrystalParticle : MonoBehaviour
{
    public tk2dSprite crystalSprite;
    public ExplosionParticle explosionParticle;
}
