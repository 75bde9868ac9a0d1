/*
 * A coin drop that, when picked up, shows its gold amount once, jumps from the game camera's view
 * into the UI camera's view and flies as an explosion particle toward the gold icon. When the
 * particle reaches the icon, or the coin is killed or collected at once, PickUpImmediate hands
 * amount to CoinManager.PoolGold and deactivates the object. The layer recorded in Awake is
 * restored on each enable because pickup moves the coin onto the UI layer.
 */
using UnityEngine;

public class Coin : Drop
{
    public ExplosionParticle explosionParticle;

    public double amount;
    public tk2dBaseSprite sprite;

    private bool isInit;

    /// <summary>
    /// -1 marks that no layer has been recorded yet; Awake replaces it with the object's starting
    /// layer.
    /// </summary>
    private ObjectLayer defaultLayer = (ObjectLayer)(-1);
    private bool hasShownFloatingText = true;

    protected override void Awake()
    {
        base.Awake();

        defaultLayer = (ObjectLayer)gameObject.layer;

        isInit = true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (!isInit)
        {
            return;
        }

        // Allows exactly one floating text per enable cycle.
        hasShownFloatingText = false;

        if (defaultLayer >= 0)
        {
            gameObject.layer = (int)defaultLayer;
        }

        explosionParticle.SetTarget(null);
    }

    override public bool PickUp(Vector3 tapPosition)
    {
        if (base.PickUp(tapPosition))
        {
            ShowFloatingText();

            Transform goldCoinTrans = MonoSingleton<CoinManager>.Instance.goldCoinIcon;

            // Keeps the coin's offset from the game camera but applies it to the UI camera, so it
            // stays in the same screen spot while the UI camera renders it.
            Vector3 diff = thisTransform.position - MonoSingleton<GameManager>.Instance.gameCamera.transform.position;
            thisTransform.position = MonoSingleton<UIManager>.Instance.uiCamera.transform.position + diff;
            gameObject.layer = (int)MonoSingleton<UIManager>.Instance.uiLayer;

               
            diff = tapPosition - MonoSingleton<GameManager>.Instance.gameCamera.transform.position;
            tapPosition = MonoSingleton<UIManager>.Instance.uiCamera.transform.position + diff;
            tapPosition.Set(tapPosition.x, tapPosition.y, thisTransform.position.z);


            explosionParticle.OnTargetReached += ParticleTargetReached;
            explosionParticle.SetTarget(goldCoinTrans);

            // Coins right of x = 0 burst up-right, all others up-left.
            if (thisTransform.position.x > 0)
            {
                explosionParticle.SetExplosion(Vector3.up + Vector3.right, MonoSingleton<DropsManager>.Instance.GetExplosionForce());
            }
            else
            {
                explosionParticle.SetExplosion(Vector3.up + Vector3.left, MonoSingleton<DropsManager>.Instance.GetExplosionForce());
            }

            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.PICKUP_GOLD);

            return true;
        }

        return false;
    }

    public override bool PickUpImmediate()
    {
        // Dropped before the state check so the handler added in PickUp does not stay attached
        // once the coin is collected and later enabled again.
        explosionParticle.OnTargetReached -= ParticleTargetReached;

        if (base.PickUpImmediate())
        {
            CoinManager.Instance.PoolGold(amount);
            ShowFloatingText();
            gameObject.SetActive(false);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Killing still credits the coin, since it goes through PickUpImmediate and its PoolGold call.
    /// </summary>
    public override void Kill()
    {
        PickUpImmediate();
    }

    public void SetPosition(Vector3 position)
    {
        thisTransform.position = position;
    }

    private void ShowFloatingText()
    {
        // PickUp shows the text first, so the later PickUpImmediate call on reaching the icon
        // skips it.
        if (!hasShownFloatingText)
        {
            UIManager.Instance.DisplayGoldText(thisTransform.position, amount);
            hasShownFloatingText = true;
        }
    }

    private void ParticleTargetReached(ExplosionParticle explosionParticle)
    {
        PickUpImmediate();
    }
}
