/*
 * Drives the monster's body animation by blending named clips and swaps the eye sprites for hit
 * reactions. Every hit sprite change starts a 0.1s timer that Update counts down before restoring
 * the normal eyes.
 */
using UnityEngine;

public class MonsterAnimationController : MonoBehaviour
{
    private const float EYE_RESET_TIME = 0.1f;

    public SkinnedMeshRenderer bodyMeshRenderer;
    public SpriteRenderer[] finSpriteRenderer;
    public SpriteRenderer eyesLeftSpriteRenderer;
    public SpriteRenderer eyesRightSpriteRenderer;
    public Sprite eyesNormalSpriteAnimation;
    public Sprite[] eyesHitSpriteAnimation;
    public Transform centerVertexController;
    public Animation thisAnimation;

    private float time;
    private bool isEyesChanged;

    /// <summary>
    /// The check runs before the decrement, so normal eyes come back on the first frame after the
    /// timer goes below zero, about 7 frames at 60 fps.
    /// </summary>
    private void Update()
    {
        if (isEyesChanged && time < 0f)
        {
            ChangeEyesNormalSprite();
        }
        time -= Time.deltaTime;
    }

    private void OnEnable()
    {
        PlayIdleAnimation();
    }

    public void PlayIdleAnimation()
    {
        // Blends toward weight 1 over 0.02s rather than cutting off the current clip.
        thisAnimation.Blend("idle", 1f, 0.02f);
        ChangeEyesNormalSprite();
    }

    public void PlayHitLeftAnimation()
    {
        thisAnimation.Blend("hit_left", 1f, 0.02f);
        ChangeEyesHitLeftSprite();
    }

    public void PlayHitRightAnimation()
    {
        thisAnimation.Blend("hit_right", 1f, 0.02f);
        ChangeEyesHitRightSprite();
    }

    public void StopAnimation()
    {
        thisAnimation.Stop();
    }

    /// <summary>
    /// Each eye picks its sprite independently, so the two eyes may differ.
    /// </summary>
    public void ChangeEyesRandomHitSprite()
    {
        eyesLeftSpriteRenderer.sprite = RandomEx.Choice<Sprite>(eyesHitSpriteAnimation);
        eyesRightSpriteRenderer.sprite = RandomEx.Choice<Sprite>(eyesHitSpriteAnimation);
        time = EYE_RESET_TIME;
        isEyesChanged = true;
    }

    public void ChangeEyesNormalSprite()
    {
        eyesLeftSpriteRenderer.sprite = eyesNormalSpriteAnimation;
        eyesRightSpriteRenderer.sprite = eyesNormalSpriteAnimation;
        isEyesChanged = false;
    }

    /// <summary>
    /// The left eye takes hit sprite 0 and the right eye takes sprite 1, and the right-hit version
    /// swaps them; eyesHitSpriteAnimation needs at least two entries.
    /// </summary>
    public void ChangeEyesHitLeftSprite()
    {
        eyesLeftSpriteRenderer.sprite = eyesHitSpriteAnimation[0];
        eyesRightSpriteRenderer.sprite = eyesHitSpriteAnimation[1];
        time = EYE_RESET_TIME;
        isEyesChanged = true;
    }

    public void ChangeEyesHitRightSprite()
    {
        eyesLeftSpriteRenderer.sprite = eyesHitSpriteAnimation[1];
        eyesRightSpriteRenderer.sprite = eyesHitSpriteAnimation[0];
        time = EYE_RESET_TIME;
        isEyesChanged = true;
    }
}
