using System;

[Serializable]
public class GemCrystalBundleShopItem : ShopItem
{
    // Crystals granted with the gems (quantity).
    public int quantity2;
}
