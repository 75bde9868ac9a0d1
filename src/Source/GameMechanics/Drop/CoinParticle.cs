/*
 * Component carrying a coin particle's gold amount as a double.
 */
using UnityEngine;

public class CoinParticle : MonoBehaviour
{
    public double amount;
}
