/*
 * Runs a crab skill. Each activation request adds to remainingCrabCount, and the coroutine started
 * by ActivateInternal sends one crab up the screen per pending count, with damage set from average
 * creature damage times a level-based multiplier. The talent captured at activation changes the
 * run. Mother stops the crab partway to spray crablings along curved paths. Commander adds global
 * speed and damage stats plus an aura on active creatures. Guardian adds shield stats, bubble
 * shields and extra crab damage. Init builds the stat objects once, and Deactivate removes the
 * same instances that ActivateInternal added for that talent.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NukePowerUp : PowerUp
{
    public NukePowerUp.TalentChoice selectedTalent;

    public enum TalentChoice
    {
        None,
        Mother,
        Commander,
        Guardian,
    }

    /// <summary>
    /// Integer crab damage multiplier: the base at level 1 plus the per-level increase for each
    /// level above, applied to average creature damage, where 1 means 100%.
    /// </summary>
    public int damageMultiplierBase;
    public int damageMultiplierIncreasePerLevel;

    public Transform crabTransform;
    public Transform crabClawTransform;

    /// <summary>
    /// Captured in ActivateInternal. Deactivate and the coroutine read this copy rather than
    /// selectedTalent.
    /// </summary>
    TalentChoice currentInstanceTalent;
    Stat talentCommanderSpeedBuff;
    Stat talentCommanderDamageBuff;
    Stat talentGuardianShieldBuff;
    Stat talentGuardianShieldBuff2;
    /// <summary>
    /// Crabs still to launch. Each activation path raises it before its base call, and
    /// ActivateCoroutine lowers it as each crab starts.
    /// </summary>
    int remainingCrabCount;

    /// <summary>
    /// The number of crablings that the Mother crab spawns in one spray.
    /// </summary>
    public int talentMotherCrablingCount;

    public float talentCommanderSpeedIncrease;
    public float talentCommanderDamageIncrease;

    public float talentGuardianDodgeIncrease;
    public int talentGuardianDamageMultiplier;

    public AnimationCurve curve;

    private ObjectPool _crabChildPool;
    /// <summary>
    /// The pool is looked up by name on first use and then cached.
    /// </summary>
    private ObjectPool CrabChildPool
    {
        get
        {
            if (_crabChildPool == null)
            {
                _crabChildPool = MonoSingleton<ObjectPoolManager>.Instance.GetPool("NukePowerUp_Child");
            }
            return _crabChildPool;
        }
    }

    #region Unity Functions

    protected override bool Init()
    {
        if (base.Init())
        {
            talentCommanderSpeedBuff = new Stat();
            talentCommanderSpeedBuff.type = Stat.Type.AllCreatureSkillSpeedIncrease;
            // Talent fractions become whole percents for the stat amount; for example, 0.25
            // becomes 25.
            talentCommanderSpeedBuff.amount = Mathf.RoundToInt(talentCommanderSpeedIncrease * 100);

            talentCommanderDamageBuff = new Stat();
            talentCommanderDamageBuff.type = Stat.Type.AllCreatureSkillDamageIncrease;
            talentCommanderDamageBuff.amount =Mathf.RoundToInt( talentCommanderDamageIncrease * 100);

            talentGuardianShieldBuff = new Stat();
            talentGuardianShieldBuff.type = Stat.Type.BubbleShieldOn;
            talentGuardianShieldBuff.amount = 1;

            talentGuardianShieldBuff2 = new Stat();
            talentGuardianShieldBuff2.type = Stat.Type.AutoBubbleShieldOn;
            talentGuardianShieldBuff2.amount = 1;

            return true;
        }

        return false;
    }

    #endregion Unity Functions

    #region Behaviours

    public override void Activate()
    {
        // Each activation path queues one more crab before handing off to the base class;
        // ActivateCoroutine launches one crab per count.
        remainingCrabCount++;
        base.Activate();
    }

    public override void ActivateSpecial()
    {
        remainingCrabCount++;
        base.ActivateSpecial();
    }

    public override void StackableActivate()
    {
        remainingCrabCount++; 
        base.StackableActivate();
    }

    protected override void ActivateInternal()
    {
        base.ActivateInternal();

        currentInstanceTalent = selectedTalent;

        // The crab launches play out over several frames, while the talent effects below apply
        // immediately.
        StartCoroutine(ActivateCoroutine());

        if (currentInstanceTalent == TalentChoice.Guardian)
        {
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentGuardianShieldBuff);
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentGuardianShieldBuff2);

            // Creatures that already have a shield are skipped. Summon and AutoCreature types get
            // a pooled bubble effect, with a separate pool for AutoCreature, and other types only
            // get the flag set.
            foreach (var creature in MonoSingleton<CreatureSpawnManager>.Instance.allActiveCreatures)
            {
                if (!creature.hasBubbleShield)
                {
                    creature.hasBubbleShield = true;
                    if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.Summon)
                    {
                        var bubbleGo = MonoSingleton<ObjectPoolManager>.Instance.GetPool("GeneticSplit_BubbleShield").RequestObject();
                        creature.AttachEffect("GeneticSplit_BubbleShield", bubbleGo.GetComponent<AttachedEffect>(), false);
                        bubbleGo.SetActive(true);
                    }
                    else if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.AutoCreature)
                    {
                        var bubbleGo = MonoSingleton<ObjectPoolManager>.Instance.GetPool("GeneticSplit_BubbleShield_Queen").RequestObject();
                        creature.AttachEffect("GeneticSplit_BubbleShield", bubbleGo.GetComponent<AttachedEffect>(), false);
                        bubbleGo.SetActive(true);
                    }
                }
            }
        }
        else if (currentInstanceTalent == TalentChoice.Commander)
        {
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentCommanderSpeedBuff);
            MonoSingleton<GlobalStatSystem>.Instance.AddStat(talentCommanderDamageBuff);

            // Each active Summon or AutoCreature gets an aura from the matching pool. Both are
            // registered under one shared name so Deactivate can remove them by that name.
            foreach (var creature in MonoSingleton<CreatureSpawnManager>.Instance.allActiveCreatures)
            {
                if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.Summon)
                {
                    var auraGo = MonoSingleton<ObjectPoolManager>.Instance.GetPool("ColossalCrab_CommanderAura").RequestObject();
                    creature.AttachEffect("ColossalCrab_CommanderAura", auraGo.GetComponent<AttachedEffect>(), true);
                    auraGo.SetActive(true);
                }
                else if (creature.OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.AutoCreature)
                {
                    var auraGo = MonoSingleton<ObjectPoolManager>.Instance.GetPool("ColossalCrab_CommanderAura_Queen").RequestObject();
                    creature.AttachEffect("ColossalCrab_CommanderAura", auraGo.GetComponent<AttachedEffect>(), true);
                    auraGo.SetActive(true);
                }
            }
        }
    }

    public override void Deactivate()
    {
        base.Deactivate();

        // For Guardian only the two stats are removed; creature shields are not touched here.
        if (currentInstanceTalent == TalentChoice.Guardian)
        {
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentGuardianShieldBuff);
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentGuardianShieldBuff2);
        }
        else if (currentInstanceTalent == TalentChoice.Commander)
        {
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentCommanderSpeedBuff);
            MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(talentCommanderDamageBuff);

            // Aura removal covers the creatures active at this moment and uses the shared effect
            // name.
            foreach (var creature in MonoSingleton<CreatureSpawnManager>.Instance.allActiveCreatures)
            {
                creature.RemoveEffect("ColossalCrab_CommanderAura");
            }
        }
    }

    #endregion Behaviours

    public override float CalculateActualDuration()
    {
        float duration = 0f;

        // Reads selectedTalent, not the captured talent: Mother gives a fixed 5 s, and every other
        // choice gives the default duration.
        switch (selectedTalent)
        {
            case TalentChoice.Mother:
                duration = 5f;
                break;
            default:
                duration = defaultDuration;
                break;
        }

        return duration;
    }

    public override float CalculateActualCooldown()
    {
        // Multiply reduction percentages together
        return base.CalculateActualCooldown() * (1f - MonoSingleton<GlobalStatSystem>.Instance.SkillNukeCooldownReduce / 100f);
    }

    protected int GetDamageMultiplier()
    {
        // Integer math, for example base 10, increase 2 and level 3 give 10 + 2 * 2 = 14.
        return damageMultiplierBase + Mathf.Max(0, level - 1) * damageMultiplierIncreasePerLevel;
    }

    #region Upgrade

    public override string GetDescriptionDynamicValueString()
    {
        return GetDamageMultiplier().ToString();
    }

    public override string GetNextLevelDifferenceValueString()
    {
        return damageMultiplierIncreasePerLevel.ToString();
    }

    protected override void SetTalent(int talent)
    {
        // The int maps onto the enum order: 0 None, 1 Mother, 2 Commander, 3 Guardian.
        selectedTalent = (TalentChoice)talent;
        base.SetTalent(talent);
    }

    protected override int GetTalent()
    {
        return (int)selectedTalent;
    }

    public override string GetTalentAnalyticsName()
    {
        switch (selectedTalent)
        {
            case TalentChoice.Mother:
                return "ColossalCrab:CrabMother";
            case TalentChoice.Commander:
                return "ColossalCrab:CrabCommander";
            case TalentChoice.Guardian:
                return "ColossalCrab:CrabGuardian";
            default:
                return base.GetTalentAnalyticsName();
        }
    }

    #endregion Upgrade

    #region Coroutine

    private IEnumerator ActivateCoroutine()
    {
        // The count is re-checked after each crab, so activations that arrive while a crab is
        // flying add another launch to this same run.
        while (remainingCrabCount > 0)
        {
            remainingCrabCount -= 1;
            // Every crab starts from the same point, 200 units below the parent origin.
            crabTransform.localPosition = new Vector3(0f, -200f, 0f);
            crabTransform.gameObject.SetActive(true);

            var totalDamageMultiplier = GetDamageMultiplier();
            if(currentInstanceTalent==TalentChoice.Guardian)
            {
                // Guardian adds its integer bonus on top; for example, 14 + 5 = 19 times average
                // damage.
                totalDamageMultiplier += talentGuardianDamageMultiplier;
            }

            crabTransform.GetComponent<SpecialCreature>().damage = PlayerCreatureSystem.Instance.AverageDamage * totalDamageMultiplier; // 1 == 100%
            // Damage is assigned before Init runs.
            crabTransform.GetComponent<SpecialCreature>().Init();
            if (currentInstanceTalent == TalentChoice.Commander)
            {
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLOSSAL_CRAB_COMMANDER);
            }
            else if (currentInstanceTalent == TalentChoice.Guardian)
            {
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLOSSAL_CRAB_GUARDIAN);
            }
            else
            {
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLOSSAL_CRAB_ACTIVATE);
            }

            // Mother rises 600 in 1 s, sprays crablings for 0.75 s, then rises 1800 more in 2 s.
            // Other talents rise 2400 in one 2 s move, so every crab ends 2400 above its start.
            if (currentInstanceTalent == TalentChoice.Mother)
            {
                crabTransform.GetComponent<tk2dSpriteAnimator>().Play("colossal_crab_mother_move");
                crabClawTransform.GetComponent<tk2dSpriteAnimator>().Play("colossal_crab_mother_claw_closed");
                yield return crabTransform.DOLocalMoveY(600f, 1f).SetRelative().SetEase(Ease.OutSine).WaitForCompletion();

                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLOSSAL_CRAB_CHILD_SPAWN);
                crabTransform.GetComponent<tk2dSpriteAnimator>().Play("colossal_crab_mother_idle");
                crabClawTransform.GetComponent<tk2dSpriteAnimator>().Play("colossal_crab_mother_claw_open");
                // Waits for the whole spray to finish before the crab moves on.
                yield return StartCoroutine(SpawnCrablingsCoroutine(0.75f));

                crabTransform.GetComponent<tk2dSpriteAnimator>().Play("colossal_crab_mother_move");
                yield return crabTransform.DOLocalMoveY(1800f, 2f).SetRelative().SetEase(Ease.InQuart).WaitForCompletion();
            }
            else
            {
                yield return crabTransform.DOLocalMoveY(2400f, 2f).SetRelative().SetEase(Ease.InCubic).WaitForCompletion();
            }
        }

        // Hidden only once the queue is empty.
        crabTransform.gameObject.SetActive(false);
    }

    private IEnumerator SpawnCrablingsCoroutine(float duration)
    {
        // A count of 0 makes the spacing infinite, so only the spawn at t = 0 happens.
        var numberOfCrablings = talentMotherCrablingCount;
        float t = 0f;
        float nextInterval = 0f;

        var count = 0;
        while (t < duration)
        {
            // Spawns are spaced evenly. With 5 crablings over 0.75 s, one is due every 0.15 s, at
            // 0, 0.15, 0.30, 0.45 and 0.60. The inner loop catches up when one frame passes
            // several due times, and the outer loop stops once t reaches the duration.
            while (t >= nextInterval)
            {
                SpawnCrablingsInternal();
                count++;
                nextInterval += duration / numberOfCrablings;
            }

            yield return new WaitForEndOfFrame();
            // Time advances by the frame's deltaTime after each end-of-frame wait.
            t += Time.deltaTime;
        }
    }

    private void SpawnCrablingsInternal()
    {
        var crablingTravelTime = Random.Range(2.4f, 3f);
        var crablingGo = CrabChildPool.RequestObject();
        var crablingTransform = crablingGo.transform;
        var randomDirection = Quaternion.Euler(0f, 0f, Random.Range(-135f, 135f));
        // The start is 150 units from a point 50 below the crab, in a random direction within 135°
        // either side of straight up.
        var startPosition = crabTransform.localPosition + new Vector3(0f, -50f, 0f) + (randomDirection * Vector3.up) * 150;
        // The end sits 150 to 300 units below y 2350. The 180° turn points the offset down, and
        // the signed extra angle of up to 45° leans it toward the same side as the start's x.
        var endPosition = new Vector3(0f, 2350f, 0f) + Quaternion.Euler(0f, 0f, 180f + (Mathf.Sign(startPosition.x) * Random.Range(0f, 45f))) * Vector3.up * Random.Range(150f, 300f);

        var distance = endPosition.y - crabTransform.localPosition.y;
        // The middle control point sits halfway up and pushes sideways in proportion to travel
        // distance. Example: start x 100, crab y 400 and end y 2100 give distance 1700, x = 100 *
        // 3 * 1700 / 1500 = 340 and y = 1250.
        var pathCenterPosition = new Vector3(startPosition.x * 3 * (distance / 1500), (endPosition.y + crabTransform.localPosition.y)/2, 0f);
        // This point continues the start direction out to 350 from the crab, so crablings first
        // burst outward before curving up.
        var pathCenter2Position = crabTransform.localPosition + randomDirection * Vector3.up * 350;

        var path = new Vector3[] { startPosition, pathCenter2Position, pathCenterPosition, endPosition };
        crablingTransform.localPosition = startPosition;
        crablingGo.SetActive(true);
        // Each crabling deals twice the average creature damage.
        crablingGo.GetComponent<SpecialCreature>().damage = PlayerCreatureSystem.Instance.AverageDamage * 2;

        // Follows a Catmull-Rom curve through the four points with an ease-in while facing along
        // the path, and the crabling is deactivated on arrival.
        crablingTransform.DOLocalPath(path, crablingTravelTime, PathType.CatmullRom, PathMode.Full3D, 10, Color.green).SetEase(Ease.InCubic).SetLookAt(0.01f, Vector3.right, Vector3.forward).OnComplete(() =>
        {
            crablingTransform.gameObject.SetActive(false);
        });
    }

    #endregion Coroutine
}
