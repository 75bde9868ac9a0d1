/*
 * Spawns pooled gold coins, gems and relics that tween from a spawn point to random drop
 * positions, plus coin particles that burst outward and then fly to the gold icon. StartGame must
 * run before any spawn call, because it fetches the four pools and starts a repeating check. Gold
 * passed to PoolGold, including gold from each particle that reaches the icon, builds up in
 * pooledGoldAmount. Every half second that sum is flushed into the displayed gold, the statistics
 * and one UI animation, so many arrivals cause one update per tick. Coin values split a total
 * across coins, handing out the remainder one unit at a time.
 */
using DG.Tweening;
using UnityEngine;

public class CoinManager : MonoSingleton<CoinManager>
{
    public Area coinSpawnArea;
    public Area coinDropArea;
    public Transform goldCoinIcon;
    public Transform gemIcon;
    public Transform relicIcon;
    public tk2dSpriteData[] randomCoinSprite;

    private ObjectPool coinPool;

    /// <summary>
    /// Gold not yet shown to the player; PoolGold adds to it, while CheckPooledGoldAmount and
    /// ClearPooledGold reset it to zero.
    /// </summary>
    private double pooledGoldAmount;

    private ObjectPool gemPool;
    private ObjectPool relicPool;

    private ObjectPool coinParticlePool;

    public void StartGame()
    {
        coinPool = ObjectPoolManager.Instance.GetPool("Coin");
        gemPool = ObjectPoolManager.Instance.GetPool("Gem");
        relicPool = ObjectPoolManager.Instance.GetPool("Relic");

        coinParticlePool = ObjectPoolManager.Instance.GetPool("CoinEffect");

        // First runs 0.1 s after StartGame, then every 0.5 s. The method is called by its string
        // name, so renaming CheckPooledGoldAmount would silently stop the flush.
        InvokeRepeating("CheckPooledGoldAmount", 0.1f, 0.5f);
    }

    public void CreateCoinExplosion(double totalAmount, int numberOfCoins, Vector3? spawnPosition = null)
    {
        var amount = System.Math.Round(totalAmount);

        // Caps the coin count at the rounded total so each coin carries at least one unit. For
        // example, a total of 3 with 10 requested coins gives 3 coins. A total that rounds to 0
        // gives zero coins, so the loop spawns nothing.
        if (numberOfCoins > amount)
        {
            numberOfCoins = (int)amount;
        }

        // For a total of 10 over 3 coins, each coin gets 3 with 1 left over. The first coin then
        // gets 4 and the other two get 3, summing to 10.
        var amountPerCoin = System.Math.Floor(totalAmount / numberOfCoins);
        var leftOverAmount = System.Math.Round(totalAmount % numberOfCoins);

        Vector3 endPosition;

        double extra = 0;

        for (int i = 0; i < numberOfCoins; i++)
        {
            endPosition = coinDropArea.GetRandomPosition();

            // The first leftOverAmount coins each get one extra unit, which spreads the remainder.
            if (leftOverAmount > i)
            {
                extra = 1;
            }
            else
            {
                extra = 0;
            }

            // Without a spawnPosition, each coin starts at its own random point in the spawn area.
            CreateCoinDrop(amountPerCoin + extra, spawnPosition.HasValue ? spawnPosition.Value : coinSpawnArea.GetRandomPosition(), endPosition);
        }
    }

    public void CreateCoinDrop(double amount, Vector3 startPosition, Vector3 endPosition)
    {
        var coin = SpawnCoin(amount, startPosition);
        coin.transform.DOMove(endPosition, 0.5f).SetEase(Ease.OutExpo);
    }

    public GameObject SpawnCoin(double amount, Vector3 position)
    {
        var coinObject = coinPool.RequestObject();
        var coin = coinObject.GetComponent<Coin>();

        coin.sprite.SetSprite(RandomEx.Choice(randomCoinSprite));
        coin.amount = amount;
        coin.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
        // Finishes any tween left on a reused pooled coin before it is repositioned. Otherwise the
        // old tween could keep moving the coin after SetPosition.
        coin.transform.DOComplete();
        coin.SetPosition(position);

        // Activated only after the sprite, amount, rotation and position are set.
        coinObject.SetActive(true);

        return coinObject;
    }

    public void PoolGold(double amount)
    {
        pooledGoldAmount += amount;
    }

    public void ClearPooledGold()
    {
        pooledGoldAmount = 0;
    }

    void LateUpdate()
    {
    }

    public void CheckPooledGoldAmount()
    {
        if (pooledGoldAmount > 0)
        {
            // The whole batch is applied at once and then zeroed, so gold pooled after this tick
            // waits for the next one.
            PlayerSystem.Instance.AddDisplayedGold(pooledGoldAmount);
            StatisticsManager.Instance.UpdateStatistic(
                StatisticsManager.AllTimeStatisticsType.AccumulatedGold, pooledGoldAmount
            );

            UIManager.Instance.PlayGoldReceivedAnimation();

            pooledGoldAmount = 0;
        }

    }

    /// <summary>
    /// Spawns one gem per unit, each worth 1, so a totalAmount of 5 spawns 5 gems. Zero or a
    /// negative total spawns none.
    /// </summary>
    public void CreateGemExplosion(int totalAmount, Vector3? spawnPosition = null)
    {
        Vector3 endPosition;

        int amount = 1;

        for (int i = 0; i < totalAmount; i++)
        {
            endPosition = coinDropArea.GetRandomPosition();
            CreateGemDrop(amount, spawnPosition.HasValue ? spawnPosition.Value : coinSpawnArea.GetRandomPosition(), endPosition);
        }
    }

    public void CreateGemDrop(int amount, Vector3 startPosition, Vector3 endPosition)
    {
        var gemObject = gemPool.RequestObject();
        var gem = gemObject.GetComponent<Gem>();

        gem.amount = amount;
        gem.transform.DOComplete();
        gem.SetPosition(startPosition);

        gemObject.SetActive(true);

        gem.transform
           .DOMove(endPosition, 0.5f)
           .SetEase(Ease.OutExpo);
    }

    /// <summary>
    /// Works like CreateGemExplosion: one relic worth 1 per unit.
    /// </summary>
    public void CreateRelicExplosion(int totalAmount, Vector3? spawnPosition = null)
    {
        Vector3 endPosition;

        int amount = 1;

        for (int i = 0; i < totalAmount; i++)
        {
            endPosition = coinDropArea.GetRandomPosition();
            CreateRelicDrop(amount, spawnPosition.HasValue ? spawnPosition.Value : coinSpawnArea.GetRandomPosition(), endPosition);
        }
    }

    public void CreateRelicDrop(int amount, Vector3 startPosition, Vector3 endPosition)
    {
        var relicObject = relicPool.RequestObject();
        var relic = relicObject.GetComponent<Relic>();

        relic.amount = amount;
        relic.transform.DOComplete();
        relic.SetPosition(startPosition);

        relicObject.SetActive(true);

        relic.transform
             .DOMove(endPosition, 0.5f)
             .SetEase(Ease.OutExpo);
    }

    /// <summary>
    /// Splits the total the same way as CreateCoinExplosion. Each particle is pushed in a random
    /// direction between startAngle and endAngle, and is then sent toward the gold icon.
    /// </summary>
    public void CreateCoinParticleExplosion(double totalAmount, int numberOfCoins, Vector3 originPosition,
                                           float explosionForce, float explosionForceVariance,
                                           float startAngle = 0, float endAngle = 360)
    {
        var amount = System.Math.Round(totalAmount);

        if (numberOfCoins > amount)
        {
            numberOfCoins = (int)amount;
        }

        var amountPerCoin = System.Math.Floor(totalAmount / numberOfCoins);
        var leftOverAmount = System.Math.Round(totalAmount % numberOfCoins);

        double extra = 0;

        for (int i = 0; i < numberOfCoins; i++)
        {
            if (leftOverAmount > i)
            {
                extra = 1;
            }
            else
            {
                extra = 0;
            }

            var particleObject = coinParticlePool.RequestObject();

            particleObject.GetComponent<tk2dBaseSprite>().SetSprite(RandomEx.Choice(randomCoinSprite));

            var t = particleObject.transform;
            t.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
            t.position = originPosition;

            particleObject.GetComponent<CoinParticle>().amount = amountPerCoin + extra;

            var e = particleObject.GetComponent<ExplosionParticle>();
            // CoinParticleTargetReached removes this handler. Without that, a reused particle
            // would gather extra handlers and pool its gold more than once.
            e.OnTargetReached += CoinParticleTargetReached;
            e.SetTarget(CoinManager.Instance.goldCoinIcon);

            // Rotates up about the z axis, so an angle of 0 points up and 90 points left.
            var rotation = Quaternion.AngleAxis(Random.Range(startAngle, endAngle), Vector3.forward);

            var explosionDirection = rotation * Vector3.up;
            // The force varies uniformly within plus or minus explosionForceVariance.
            e.SetExplosion(explosionDirection, explosionForce + Random.Range(-explosionForceVariance, explosionForceVariance));

            particleObject.SetActive(true);
        }
    }

    void CoinParticleTargetReached(ExplosionParticle explosionParticle)
    {
        explosionParticle.OnTargetReached -= CoinParticleTargetReached;
        var coin = explosionParticle.GetComponent<CoinParticle>();

        // The gold is batched rather than added straight away, and the periodic check applies it.
        CoinManager.Instance.PoolGold(coin.amount);

        explosionParticle.gameObject.SetActive(false);
    }
}
