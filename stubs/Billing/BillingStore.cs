// Stand-in for the store's billing SDK (Google Play Billing / App Store): purchases answer unpaid, restore finds nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class BillingStore
{
    private static readonly HashSet<string> paidForTest = new HashSet<string>();
    private static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();
    private static Runner runner;

    // Answers on a later frame: paid only when a test marked the product, else unpaid with an error text.
    public static void Purchase(string productId, Action<bool, string> onResult)
    {
        bool paid = productId != null && paidForTest.Remove(productId);
        Debug.Log("BillingStore: purchase " + productId + (paid ? " paid" : " not paid"));
        Later(() => onResult?.Invoke(paid, paid ? null : "Payment not completed"));
    }

    // Answers on a later frame with the product ids owned by the account: none.
    public static void Restore(Action<string[]> onRestored)
    {
        Debug.Log("BillingStore: restore purchases, nothing to restore");
        Later(() => onRestored?.Invoke(new string[0]));
    }

    // For tests only: the next purchase of this product answers paid.
    public static void MarkPaidForTest(string productId)
    {
        paidForTest.Add(productId);
    }

    private static void Later(Action action)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("BillingStore");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
            pending.Clear();
        }
        pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
    }

    private class Runner : MonoBehaviour
    {
        private void Update()
        {
            foreach (KeyValuePair<int, Action> item in pending.ToArray())
            {
                if (item.Key < Time.frameCount)
                {
                    pending.Remove(item);
                    item.Value();
                }
            }
        }
    }
}
