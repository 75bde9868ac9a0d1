/*
 * Plays the monster's tongue attack from the Animation component's states, and when the attack is
 * stopped it kills every active creature in the Disabled state, with a death effect facing away
 * from the monster's body. Start must run before any attack call, because it fills the state list
 * and picks the first state as the default attack. StopTongueAttack jumps the animation to its
 * end, while TongueAttackEnd clears isAttacking and empties every detector.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tongue : MonoBehaviour
{
    public enum TextureStyle
    {
        Tongue_1 = 0,
        Tongue_2 = 1,
        Tongue_3 = 2,
        Tongue_4 = 3,
    }

    public TongueColliderDetection[] detectors;
    public Renderer tongueRenderer;
    public Texture2D[] tongueTextures;

    private bool isAttacking;
    private Animation thisAnimation;
    private AnimationState tongueAttackAnimation;
    private List<AnimationState> allAnimationsList;

    public bool IsAttacking
    {
        get { return isAttacking; }
    }

    private void Start()
    {
        thisAnimation = GetComponent<Animation>();
        allAnimationsList = new List<AnimationState>();
        foreach (AnimationState state in thisAnimation)
        {
            allAnimationsList.Add(state);
        }
        // The first state is the default attack; enabling it at normalizedTime 1 holds its end
        // pose until an attack plays.
        tongueAttackAnimation = allAnimationsList[0];
        tongueAttackAnimation.enabled = true;
        tongueAttackAnimation.normalizedTime = 1f;
    }

    public void StartTongueAttack()
    {
        thisAnimation.Play(tongueAttackAnimation.name);
        isAttacking = true;
    }

    public void StopTongueAttack()
    {
        if (isAttacking)
        {
            // Creatures are gathered first and killed in a second pass, so the loop over
            // allActiveCreatures finishes before any Die call.
            List<Creature> caughtCreatures = new List<Creature>();
            foreach (Creature creature in MonoSingleton<CreatureSpawnManager>.Instance.allActiveCreatures)
            {
                if (creature.currentState == Creature.State.Disabled)
                {
                    caughtCreatures.Add(creature);
                }
            }

            foreach (Creature creature in caughtCreatures)
            {
                creature.Die();
                // The effect faces along the direction from the monster body to the creature.
                MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Creature_Death,
                    creature.Transform.position,
                    Quaternion.LookRotation(creature.Transform.position - MonsterSystem.Instance.ActiveMonster.GetBodyPosition()),
                    null, null, false, null, null);
            }

            // Jumps the attack to its end; isAttacking stays true until TongueAttackEnd.
            tongueAttackAnimation.normalizedTime = 1f;
        }
    }

    public void TongueAttackEnd()
    {
        isAttacking = false;
        foreach (TongueColliderDetection detector in detectors)
        {
            detector.ClearCreaturesOnTongue();
        }
    }

    /// <summary>
    /// Can return any state, including the default first one.
    /// </summary>
    public void RandomizeTongueAttackAnimation()
    {
        tongueAttackAnimation = RandomEx.Choice<AnimationState>(allAnimationsList);
    }

    public void SetTongueAttackAnimation(AnimationState animationState)
    {
        tongueAttackAnimation = animationState;
    }

    public AnimationState GetCurrentAttackAnimation()
    {
        return tongueAttackAnimation;
    }

    /// <summary>
    /// The enum value is used as an index into tongueTextures; an out-of-range value leaves the
    /// texture unchanged, and Renderer.material affects only this renderer's own material instance.
    /// </summary>
    public void ChangeTongueTexture(TextureStyle textureStyle)
    {
        int index = (int)textureStyle;
        if (tongueTextures.HasIndex(index))
        {
            tongueRenderer.material.mainTexture = tongueTextures[index];
        }
    }
}
