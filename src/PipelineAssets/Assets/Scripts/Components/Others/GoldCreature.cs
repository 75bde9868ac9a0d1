/*
 * Drives the creature sprite that the gold skill spawns. Activate flies it in from below to its
 * rest position, Attach shrinks it onto the active monster's center point, and LateUpdate then
 * carries it along with that point each frame; Detach grows it back and returns it to rest. The
 * object starts hidden, Activate must run before the monster event handlers are registered, and
 * Deactivate removes those handlers and hides it again. Each method that starts a landing or
 * takeoff first kills any running tweens on the same transforms, so the new motion replaces the
 * old one. IncreaseSize and ResetSize change only bodyTransform, and currentSize tracks that
 * growth.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

public class GoldCreature : MonoBehaviour
{
    private const string STAND_ANIMATION_NAME = "golden_leech_stand";
    private const string FLY_ANIMATION_NAME = "golden_leech_fly";

    public tk2dSpriteAnimator mainAnimator;
    public tk2dSpriteAnimator bodyAnimator;
    public Transform shadowTransform;
    public Transform bodyTransform;
    public string standAnimationName = STAND_ANIMATION_NAME;
    public string flyAnimationName = FLY_ANIMATION_NAME;
    public string standBodyAnimationName = string.Empty;
    public string flyBodyAnimationName = string.Empty;

    public float initialSize = 0.2f;
    public float maxSize = 1f;
    public float sizeIncreasePerClick = 0.008f;

    /// <summary>
    /// Shadow local Y and scale for the two poses. Attach tweens toward the stand values, Detach
    /// toward the fly values, and Activate sets the fly values at once.
    /// </summary>
    public float shadowStandY = -150f;
    public float shadowFlyY = -300f;
    public Vector3 shadowStandScale = new Vector3(1f, 1f, 1f);
    public Vector3 shadowFlyScale = new Vector3(0.6f, 0.6f, 1f);

    /// <summary>
    /// Set by Attach only when its landing tween completes, and cleared by Detach. While it is
    /// non-null, LateUpdate moves this object by the same amount the target moved.
    /// </summary>
    [HideInInspector] public Transform attachedTransform;

    private Transform thisTransform;
    /// <summary>
    /// Mirrors bodyTransform's x/y scale growth. IncreaseSize caps it at maxSize and ResetSize puts
    /// it back to initialSize.
    /// </summary>
    private float currentSize = 0.2f;
    /// <summary>
    /// Captured in Awake as the hovering rest position; Activate flies in to it and Detach flies
    /// back to it.
    /// </summary>
    private Vector3 startingLocalPosition;

    private Vector3 previousAttachedTransformPosition;

    private void Awake()
    {
        thisTransform = transform;
        startingLocalPosition = thisTransform.localPosition;

        if (attachedTransform != null)
        {
            previousAttachedTransformPosition = attachedTransform.position;
        }

        // Starts hidden; only Activate shows it.
        gameObject.SetActive(false);
    }

    private void LateUpdate()
    {
        if (attachedTransform != null)
        {
            // Only the movement since last frame is applied, so the creature keeps whatever offset
            // it had from the target when it attached instead of snapping onto it.
            var transformDisplacement = attachedTransform.position - previousAttachedTransformPosition;
            thisTransform.position += transformDisplacement;
            previousAttachedTransformPosition = attachedTransform.position;
        }
    }

    public void Attach(Monster monster)
    {
        if (DOTween.IsTweening(thisTransform))
        {
            thisTransform.DOKill();
        }

        if (DOTween.IsTweening(shadowTransform))
        {
            shadowTransform.DOKill();
        }

        var attachSpeed = -0.2f;
        var attachDuration = 0.5f;
        // DOScale with SetRelative adds diff to every axis, so diff is the distance from the
        // current x scale to the landing size.
        var diff = currentSize - thisTransform.localScale.x;

        if (thisTransform != bodyTransform)
        {
            // When the body is a separate child, the root lands at a fixed 0.8 scale instead of
            // currentSize. Example right after Activate: scale x is 1.0, so diff = 0.8 - 1.0 =
            // -0.2 and totalTime = |-0.2 / -0.2| * 0.5 = 0.5 s.
            diff = 0.8f - thisTransform.localScale.x;
        }

        // Duration grows with the size change: each 0.2 of scale takes 0.5 s.
        var totalTime = Mathf.Abs(diff / attachSpeed) * attachDuration;
        thisTransform.DOScale(diff, totalTime)
            .SetRelative()
            .SetEase(Ease.InOutSine)
            .OnComplete(() =>
            {
                // The monster's center vertex is read only when the landing finishes, and
                // following starts from that moment.
                attachedTransform = monster.animationController.centerVertexController;

                if (attachedTransform != null)
                {
                    // Resetting the previous position here stops LateUpdate from applying the
                    // monster's whole movement during the landing as one jump.
                    previousAttachedTransformPosition = attachedTransform.position;
                    mainAnimator.Play(standAnimationName);
                    if (bodyAnimator != null)
                    {
                        bodyAnimator.Play(standBodyAnimationName);
                    }
                    MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.GOLDEN_LEECH_WINGS_LOOP);
                }
            });

        shadowTransform.DOScale(shadowStandScale, totalTime).SetEase(Ease.InOutSine);
        shadowTransform.DOLocalMoveY(shadowStandY, totalTime).SetEase(Ease.InOutSine);
    }

    public void Detach()
    {
        if (DOTween.IsTweening(thisTransform))
        {
            thisTransform.DOKill();
        }

        if (DOTween.IsTweening(shadowTransform))
        {
            shadowTransform.DOKill();
        }

        // Cleared before the takeoff tween so LateUpdate stops following the monster.
        attachedTransform = null;

        var detachSpeed = 0.2f;
        var detachDuration = 0.5f;
        // Targets one detachSpeed step above the landing size. Example with a separate body: scale
        // 0.8 gives diff = 0.8 + 0.2 - 0.8 = 0.2 and totalTime = 0.2 / 0.2 * 0.5 = 0.5 s, ending
        // back at 1.0.
        var diff = currentSize + detachSpeed  - thisTransform.localScale.x;

        if (thisTransform != bodyTransform)
        {
            diff = 0.8f + detachSpeed - thisTransform.localScale.x;
        }
        var totalTime = diff / detachSpeed * detachDuration;

        mainAnimator.Play(flyAnimationName);
        if (bodyAnimator != null)
        {
            bodyAnimator.Play(flyBodyAnimationName);
        }
        thisTransform.DOScale(diff, totalTime).SetRelative().SetEase(Ease.InOutSine);
        thisTransform.DOLocalMove(startingLocalPosition, totalTime).SetEase(Ease.InOutSine);

        shadowTransform.DOScale(shadowFlyScale, totalTime).SetEase(Ease.InOutSine);
        shadowTransform.DOLocalMoveY(shadowFlyY, totalTime).SetEase(Ease.InOutSine);

        MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.GOLDEN_LEECH_WINGS_LOOP);
    }

    #region Event Handlers

    /// <summary>
    /// Activate registers this for both monster death and monster deactivation, so the creature
    /// takes off in either case.
    /// </summary>
    private void MonsterDiedHandler([UsedImplicitly] Monster monster)
    {
        Detach();
    }

    private void MonsterSettledHandler(Monster monster)
    {
        Attach(monster);
    }

    #endregion Event Handlers

    public void IncreaseSize()
    {
        // Refuses any step that would pass maxSize. With the defaults of 0.2 rising to 1 in 0.008
        // steps, that allows about 100 steps.
        if (currentSize + sizeIncreasePerClick > maxSize)
        {
            return;
        }

        var scaleIncrease = new Vector3(sizeIncreasePerClick, sizeIncreasePerClick, 0f);
        bodyTransform.localScale += scaleIncrease;
        currentSize += sizeIncreasePerClick;
    }

    public void ResetSize()
    {
        // X and y go back to initialSize and z stays 1, matching the axes that IncreaseSize
        // changes.
        var newSize = new Vector3(1f * initialSize, 1f * initialSize, 1f);
        bodyTransform.localScale = newSize;

        currentSize = initialSize;
    }

    public void Activate()
    {
        if (DOTween.IsTweening(thisTransform))
        {
            thisTransform.DOKill();
        }

        gameObject.SetActive(true);
        ResetSize();

        var localSpawnPosition = new Vector3(0f, -2100f, 0f);
        // The root returns to full scale so that the first Attach shrinks it from 1.
        thisTransform.localScale = Vector3.one;
        thisTransform.localPosition = localSpawnPosition;
        shadowTransform.localScale = shadowFlyScale;
        shadowTransform.SetLocalPositionY(shadowFlyY);

        mainAnimator.Play(flyAnimationName);
        if (bodyAnimator != null)
        {
            bodyAnimator.Play(flyBodyAnimationName);
        }

        var moveDuration = 3f;
        var endEase = Ease.OutSine;

        // Attaching and event subscription wait for the 3 s fly-in to end, so monster events
        // during the flight are not handled. The active monster is attached at once only if it is
        // already stationary and alive; otherwise the next OnMonsterSettled does it.
        thisTransform.DOLocalMove(startingLocalPosition, moveDuration).SetEase(endEase).OnComplete(() =>
        {
            if (MonsterSystem.Instance.ActiveMonster.CurrentMovementState == Monster.MovementState.Stationary &&
                MonsterSystem.Instance.ActiveMonster.CurrentState == Monster.State.Alive)
            {
                Attach(MonsterSystem.Instance.ActiveMonster);
            }

            MonsterSystem.Instance.OnMonsterDied += MonsterDiedHandler;
            MonsterSystem.Instance.OnMonsterSettled += MonsterSettledHandler;
            MonsterSystem.Instance.OnMonsterDeactivated += MonsterDiedHandler;
        });

        MonoSingleton<AudioManager>.Instance.PlayLoopSound(LoopAudio.GOLDEN_LEECH_WINGS_LOOP);
    }

    public void Deactivate()
    {
        // Removes the same three handlers that the fly-in completion added.
        MonsterSystem.Instance.OnMonsterDied -= MonsterDiedHandler;
        MonsterSystem.Instance.OnMonsterSettled -= MonsterSettledHandler;
        MonsterSystem.Instance.OnMonsterDeactivated -= MonsterDiedHandler;
        thisTransform.DOKill();

        gameObject.SetActive(false);
        MonoSingleton<AudioManager>.Instance.StopLoopSound(LoopAudio.GOLDEN_LEECH_WINGS_LOOP);
    }
}
