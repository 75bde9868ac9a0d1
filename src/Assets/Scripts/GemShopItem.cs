/*
 * Serializable shop item type that adds no fields beyond ShopItem.
 */
using System;

[Serializable]
public class GemShopItem : ShopItem
{
}
