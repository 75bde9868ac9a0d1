/*
 * A relic drop that, on pickup, moves from the game camera's view into the UI camera's view, flies
 * as an explosion particle toward the relic icon and shows the player relic text. When the
 * particle arrives, or the relic is killed or collected at once, PickUpImmediate adds amount via
 * PlayerSystem.AddDisplayedRelics and deactivates it. Awake records the starting layer so each
 * later enable can undo the switch to the UI layer.
 */
using UnityEngine;
using DG.Tweening;

public class Relic : Drop
{
    public ExplosionParticle explosionParticle;

    public int amount;

    private bool isInit;

    /// <summary>
    /// -1 means no layer has been recorded yet.
    /// </summary>
    private ObjectLayer defaultLayer = (ObjectLayer)(-1);

    protected override void Awake()
    {
        base.Awake();

        defaultLayer = (ObjectLayer)gameObject.layer;

        isInit = true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Until Awake has run there is no recorded layer to restore, so only the base setup
        // happens.
        if (!isInit)
        {
            return;
        }

        if (defaultLayer >= 0)
        {
            gameObject.layer = (int)defaultLayer;
        }

        // Clears any icon target left from a previous pickup.
        explosionParticle.SetTarget(null);
    }

    override public bool PickUp(Vector3 tapPosition)
    {
        if (base.PickUp(tapPosition))
        {
            Transform relicTrans = MonoSingleton<CoinManager>.Instance.relicIcon;

            // Same screen position, now under the UI camera: the offset from the game camera is
            // reapplied to the UI camera.
            Vector3 diff = thisTransform.position - MonoSingleton<GameManager>.Instance.gameCamera.transform.position;
            thisTransform.position = MonoSingleton<UIManager>.Instance.uiCamera.transform.position + diff;
            gameObject.layer = (int)MonoSingleton<UIManager>.Instance.uiLayer;

            diff = tapPosition - MonoSingleton<GameManager>.Instance.gameCamera.transform.position;
            tapPosition = MonoSingleton<UIManager>.Instance.uiCamera.transform.position + diff;
            tapPosition.Set(tapPosition.x, tapPosition.y, thisTransform.position.z);

            explosionParticle.OnTargetReached += ParticleTargetReached;
            explosionParticle.SetTarget(relicTrans);

            // Unlike coins, relics burst downward: down-right when right of x = 0, otherwise
            // down-left.
            if (thisTransform.position.x > 0)
            {
                explosionParticle.SetExplosion(Vector3.down + Vector3.right, MonoSingleton<DropsManager>.Instance.GetExplosionForce());
            }
            else
            {
                explosionParticle.SetExplosion(Vector3.down + Vector3.left, MonoSingleton<DropsManager>.Instance.GetExplosionForce());
            }

            MonoSingleton<UIManager>.Instance.ShowPlayerRelicText();

            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.PICKUP_GEM);

            return true;
        }

        return false;
    }

    public override bool PickUpImmediate()
    {
        // Unsubscribed before the state check so the handler from PickUp does not stay attached
        // after collection.
        explosionParticle.OnTargetReached -= ParticleTargetReached;

        if (base.PickUpImmediate())
        {
            PlayerSystem.Instance.AddDisplayedRelics(amount);
            gameObject.SetActive(false);

            return true;
        }

        return false;
    }

    public override void Kill()
    {
        PickUpImmediate();
    }

    public void SetPosition(Vector3 position)
    {
        thisTransform.position = position;
    }

    private void ParticleTargetReached(ExplosionParticle explosionParticle)
    {
        PickUpImmediate();
    }
}
