using UnityEngine;

// A flying coin of CoinManager's coin burst; carries the gold it is worth.
public class CoinParticle : MonoBehaviour
{
    public double amount;
}
