/*
 * Plays a scripted intro cutscene as a single DOTween Sequence whose steps are all inserted at
 * absolute times from its start: a camera pan, five localized captions, creatures wandering
 * forward, the monster descending for a tongue attack and rising again, the remaining creatures
 * fleeing and disappearing, a prestige effect, and finally evolved creatures spawning in shuffled
 * columns. Init must run before Play, because Play assumes the start pose Init sets and moves the
 * monster and creatures by relative offsets. Every caption reuses the same textBackground and
 * displayText, so caption time windows must not overlap. The callback passed to Play runs once,
 * when the sequence completes at 43 seconds.
 */
using UnityEngine;
using DG.Tweening;

public class IntroductionController : MonoBehaviour
{
    public Transform cameraTransform;
    public Transform monsterTransform;
    public Tongue tongue;
    public Transform[] creatures;
    public Transform[] evolvedCreatures;
    public tk2dBaseSprite textBackground;
    public tk2dTextMesh displayText;
    public PrestigeEffect prestigeEffect;
    public SpriteRenderer shadow;
    /// <summary>
    /// Alpha that each caption's background fades up to.
    /// </summary>
    public float backgroundAlpha = 0.5f;

    private static Audio[] CRAB_SPAWN_SOUNDS = new Audio[] { Audio.CRAB_SPAWN_A, Audio.CRAB_SPAWN_B, Audio.CRAB_SPAWN_C };

    private void Start()
    {
    }

    /// <summary>
    /// Resets the start pose that Play builds on: camera below its final position, monster above
    /// the view, caption hidden, original creatures shown and evolved ones hidden until their spawn
    /// callbacks.
    /// </summary>
    public void Init()
    {
        // Stretches the shadow sprite so it covers the camera's whole view on both axes.
        shadow.FitToCamera(cameraTransform.GetComponent<Camera>(), RendererExtensions.CameraFitMode.StretchBoth);
        // Play moves the monster by relative amounts, so from 1576 it descends to 976 and then
        // returns to 1576.
        monsterTransform.SetPositionY(1576f);
        cameraTransform.SetPositionY(-300f);
        textBackground.SetAlpha(0f);
        displayText.text = string.Empty;

        for (int i = 0; i < creatures.Length; i++)
        {
            creatures[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < evolvedCreatures.Length; i++)
        {
            evolvedCreatures[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Inserts every tween and callback by absolute time, so the order of the blocks below does not
    /// decide playback order; for example, the third caption block at 15s is added after the 16s
    /// flee block.
    /// </summary>
    public void Play(System.Action onCompleteCallback)
    {
        float startTime = 0f;
        float duration = 0f;

        gameObject.SetActive(true);
        Sequence sequence = DOTween.Sequence();

        // First caption while the camera pans in
        startTime = 0f;
        // Pans the camera from -300 (set in Init) to 0 over the first 5 seconds.
        sequence.Insert(startTime, cameraTransform.DOMoveY(0f, 5f, false))
            .InsertCallback(startTime + 0.2f, () =>
            {
                // Each caption follows the same schedule from its start time: place the
                // background, fade it to backgroundAlpha over 0.3s from +0.2s, swap in the text at
                // +0.4s while it is invisible, fade the text in over 1s from +0.5s, and fade both
                // out over 1s from +5.5s; the first caption is therefore readable from 1.5s to
                // 5.5s.
                textBackground.transform.SetLocalPositionY(700f);
            })
            .Insert(startTime + 0.2f, DOTweenUtils.DOToAlpha(textBackground, backgroundAlpha, 0.3f))
            .InsertCallback(startTime + 0.4f, () =>
            {
                displayText.SetAlpha(0f);
                displayText.SetText(Language.Get("tutorial_intro_1", "Tutorial"), true);
            })
            .Insert(startTime + 0.5f, DOTweenUtils.DOToAlpha(displayText, 1f, 1f))
            .Insert(startTime + 5.5f, DOTweenUtils.DOToAlpha(textBackground, 0f, 1f))
            .Insert(startTime + 5.5f, DOTweenUtils.DOToAlpha(displayText, 0f, 1f));

        // Second caption
        startTime = 6.5f;
        // Clears the previous caption's text before the background reappears, so old text never
        // shows on the new background.
        sequence.InsertCallback(startTime, () =>
            {
                textBackground.transform.SetLocalPositionY(-200f);
                displayText.text = string.Empty;
                displayText.SetAlpha(1f);
            })
            .Insert(startTime + 0.2f, DOTweenUtils.DOToAlpha(textBackground, backgroundAlpha, 0.3f))
            .InsertCallback(startTime + 0.4f, () =>
            {
                displayText.SetAlpha(0f);
                displayText.SetText(Language.Get("tutorial_intro_2", "Tutorial"), true);
            })
            .Insert(startTime + 0.5f, DOTweenUtils.DOToAlpha(displayText, 1f, 1f))
            .Insert(startTime + 5.5f, DOTweenUtils.DOToAlpha(textBackground, 0f, 1f))
            .Insert(startTime + 5.5f, DOTweenUtils.DOToAlpha(displayText, 0f, 1f));

        // Creatures wander forward
        Transform[] shuffledCreatures = RandomEx.Shuffle<Transform>(creatures);
        // Integer division splits the shuffled creatures in two; with 5 creatures, indices 0 and 1
        // move early and indices 2 to 4 move later. Each moves along its own up direction at 50
        // units per second, so a 4 second move covers 200 units.
        for (int i = 0; i < shuffledCreatures.Length / 2; i++)
        {
            float moveDuration = Random.Range(2f, 6f);
            sequence.Insert(Random.Range(0.5f, 6f),
                shuffledCreatures[i].DOMove(shuffledCreatures[i].up * 50f * moveDuration, moveDuration, false).SetRelative());
        }
        // The second group starts between 8.5s and 10s, overlapping the monster's descent from
        // 7.5s to 9.5s.
        for (int i = shuffledCreatures.Length / 2; i < shuffledCreatures.Length; i++)
        {
            float moveDuration = Random.Range(3f, 4f);
            sequence.Insert(Random.Range(8.5f, 10f),
                shuffledCreatures[i].DOMove(shuffledCreatures[i].up * 50f * moveDuration, moveDuration, false).SetRelative());
        }

        // Monster descends, attacks and leaves
        startTime = 7.5f;
        // The monster descends 600 units from 7.5s to 9.5s, attacks at 13.5s and rises back from
        // 15s to 17s.
        sequence.Insert(startTime, monsterTransform.DOMoveY(-600f, 2f, false).SetRelative().SetEase(Ease.InOutSine))
            .InsertCallback(startTime + 6f, () =>
            {
                tongue.StartTongueAttack();
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MONSTER_ATTACK, false, 1f);
            })
            .Insert(startTime + 7.5f, monsterTransform.DOMoveY(600f, 2f, false).SetRelative().SetEase(Ease.InOutSine));

        // Remaining creatures flee and burrow
        startTime = 16f;
        // At 16s every creature in the original array flees, including those already moved above.
        // Each turns within 0.1s so its up axis points from (0, 900, 0) toward itself, then moves
        // that way at 50 units per second; a duration of 2 gives 100 units.
        for (int i = 0; i < creatures.Length; i++)
        {
            // A fresh local per iteration gives each lambda below its own creature; capturing the
            // loop index instead would share one variable.
            Transform currentCreature = creatures[i];
            duration = Random.Range(1f, 2.9f);
            Quaternion fleeRotation = Quaternion.FromToRotation(Vector3.up, currentCreature.position - new Vector3(0f, 900f, 0f));

            sequence.Insert(startTime, currentCreature.DORotate(fleeRotation.eulerAngles, 0.1f, RotateMode.Fast));
            sequence.Insert(startTime + 0.1f, currentCreature.DOMove(fleeRotation * (Vector3.up * 50f * duration), duration, false).SetRelative());
            sequence.InsertCallback(startTime + 0.1f + duration, () =>
            {
                // Only creatures still active get the burrow effect, placed 20 units below them.
                if (currentCreature.gameObject.activeSelf)
                {
                    MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Burrow,
                        currentCreature.position + new Vector3(0f, -20f, 0f), null, null, null, false, null, null);
                }
            });
            // Each creature is hidden 2.5 seconds after its burrow point.
            sequence.InsertCallback(startTime + 0.1f + duration + 2.5f, () =>
            {
                currentCreature.gameObject.SetActive(false);
            });
        }

        // Third caption
        startTime = 15f;
        // The third caption's text is visible from 15.5s to 21.5s, while the creatures flee.
        sequence.InsertCallback(startTime + 0.1f, () =>
            {
                textBackground.transform.SetLocalPositionY(0f);
                displayText.text = string.Empty;
                displayText.SetAlpha(1f);
            })
            .Insert(startTime + 0.2f, DOTweenUtils.DOToAlpha(textBackground, backgroundAlpha, 0.3f))
            .InsertCallback(startTime + 0.4f, () =>
            {
                displayText.SetAlpha(0f);
                displayText.SetText(Language.Get("tutorial_intro_3", "Tutorial"), true);
            })
            .Insert(startTime + 0.5f, DOTweenUtils.DOToAlpha(displayText, 1f, 1f))
            .Insert(startTime + 5.5f, DOTweenUtils.DOToAlpha(textBackground, 0f, 1f))
            .Insert(startTime + 5.5f, DOTweenUtils.DOToAlpha(displayText, 0f, 1f));

        // Prestige effect
        startTime = 22f;
        // The prestige effect fires at 22s, between the third and fourth captions.
        sequence.InsertCallback(startTime, () =>
        {
            prestigeEffect.PlayEffect();
        });

        // Fourth caption
        startTime = 23f;
        sequence.InsertCallback(startTime + 0.1f, () =>
            {
                textBackground.transform.SetLocalPositionY(-200f);
                displayText.text = string.Empty;
                displayText.SetAlpha(1f);
            })
            .Insert(startTime + 0.2f, DOTweenUtils.DOToAlpha(textBackground, backgroundAlpha, 0.3f))
            .InsertCallback(startTime + 0.4f, () =>
            {
                displayText.SetAlpha(0f);
                displayText.SetText(Language.Get("tutorial_intro_4", "Tutorial"), true);
            })
            .Insert(startTime + 0.5f, DOTweenUtils.DOToAlpha(displayText, 1f, 1f))
            .Insert(startTime + 5.5f, DOTweenUtils.DOToAlpha(textBackground, 0f, 1f))
            .Insert(startTime + 5.5f, DOTweenUtils.DOToAlpha(displayText, 0f, 1f));

        // Final caption
        startTime = 31f;
        // The final caption stays up longer: its fade-out starts at 37s and takes 2s, ending at
        // 39s.
        sequence.InsertCallback(startTime + 0.1f, () =>
            {
                textBackground.transform.SetLocalPositionY(0f);
                displayText.text = string.Empty;
                displayText.SetAlpha(1f);
            })
            .Insert(startTime + 0.2f, DOTweenUtils.DOToAlpha(textBackground, backgroundAlpha, 0.3f))
            .InsertCallback(startTime + 0.4f, () =>
            {
                displayText.SetAlpha(0f);
                displayText.SetText(Language.Get("tutorial_intro_5", "Tutorial"), true);
            })
            .Insert(startTime + 0.5f, DOTweenUtils.DOToAlpha(displayText, 1f, 1f))
            .Insert(startTime + 6f, DOTweenUtils.DOToAlpha(textBackground, 0f, 2f))
            .Insert(startTime + 6f, DOTweenUtils.DOToAlpha(displayText, 0f, 2f));

        // Evolved creatures spawn spread across three columns
        startTime = 30f;
        // Every group of three evolved creatures gets columns 0, 1 and 2 in a new random order, so
        // each column receives one creature per group. With 7 creatures, CeilToInt(7 / 3f) gives 3
        // groups; the last group fills only index 6, and HasIndex skips 7 and 8.
        int[] columns = new int[] { 0, 1, 2 };
        int[] creatureColumns = new int[evolvedCreatures.Length];
        for (int group = 0; group < Mathf.CeilToInt(creatureColumns.Length / 3f); group++)
        {
            columns = RandomEx.Shuffle<int>(columns);
            for (int column = 0; column < 3; column++)
            {
                if (creatureColumns.HasIndex(group * 3 + column))
                {
                    creatureColumns[group * 3 + column] = columns[column];
                }
            }
        }

        // Shuffling the field randomizes which creature gets which column slot and spawn order,
        // and the new order stays in evolvedCreatures after Play.
        evolvedCreatures = RandomEx.Shuffle<Transform>(evolvedCreatures);
        for (int i = 0; i < evolvedCreatures.Length; i++)
        {
            Transform currentCreature = evolvedCreatures[i];
            // x falls in -450..-150 for column 0, -150..150 for column 1 and 150..450 for column
            // 2; the y range has equal bounds, so y is always -750.
            currentCreature.localPosition = new Vector3(-450f + creatureColumns[i] * 300f + Random.Range(0f, 300f), Random.Range(-750f, -750f), 0f);
            duration = 0f;
            // Spawns are staggered 0.1s apart from 30s, so the creature at index 4 appears at
            // 30.4s.
            sequence.InsertCallback(startTime + duration + i * 0.1f, () =>
            {
                currentCreature.gameObject.SetActive(true);
                // Each evolved creature needs a Creature component for its spawn effect and to
                // start moving.
                Creature creature = currentCreature.GetComponent<Creature>();
                MonoSingleton<EffectsManager>.Instance.PlayEffect(creature.spawnEffect, currentCreature.position, null, null, null, false, null, null);
                creature.EnableMovement();
            });
        }

        // This empty callback stretches the sequence to 43s; otherwise OnComplete would fire when
        // the last tween ends, at 39s.
        sequence.InsertCallback(43f, () => { });
        sequence.OnComplete(() =>
        {
            // The callback is cleared after its first call, so it runs at most once.
            if (onCompleteCallback != null)
            {
                onCompleteCallback();
                onCompleteCallback = null;
            }
        });
    }
}
