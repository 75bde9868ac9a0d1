using System;

[Serializable]
public class BundleShopItem : ShopItem
{
    // What the bundle grants, by item kind: [0] creatures unlocked, [1] gems.
    public int[] bundledItemQuantity;
}
