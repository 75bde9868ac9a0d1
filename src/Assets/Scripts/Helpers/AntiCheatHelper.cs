/*
 * Sets PlayerSystem's cheater flag when the signing key hash differs from the expected string, or
 * when gem or relic totals fall outside a plausible range. These methods only ever set the flag
 * and never clear it.
 */
using UnityEngine;

public class AntiCheatHelper : MonoBehaviour {
    public void OnCheatDetected() {
        PlayerSystem.Instance.IsCheater = true;
    }

    public static void CheckAll() {
        CheckKeyHash();
        CheckResources();
    }

    public static void CheckKeyHash() {
        if (PluginAgent.Instance.getAPKKeyHash() != "w4SJ48nIkPT0AnmwyCFYE43cAcI=") {
            PlayerSystem.Instance.IsCheater = true;
        }
    }

    public static void CheckResources() {
        // The accepted range is -10 through 79999 inclusive, for gems here and for relics below.
        if (PlayerSystem.Instance.Gems >= 80000 || PlayerSystem.Instance.Gems < -10) {
            PlayerSystem.Instance.IsCheater = true;
        }

        if (PlayerSystem.Instance.Relics >= 80000 || PlayerSystem.Instance.Relics < -10) {
            PlayerSystem.Instance.IsCheater = true;
        }
    }
}
