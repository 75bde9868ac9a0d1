/*
 * Component linking a crystal particle's sprite to its explosion motion.
 */
using UnityEngine;

public class CrystalParticle : MonoBehaviour
{
    public tk2dSprite crystalSprite;
    public ExplosionParticle explosionParticle;
}
