/*
 * When the player lacks gems, offers two gem packs. Row 0 is the smallest pack that covers the
 * shortfall, and row 1 is either the best value pack or the most popular one. Init scans the shop
 * once to find the best value pack and fixes GemItems[2] as most popular. UpdateListItems picks
 * the rows again on each call, running Init first if needed.
 */
using System;

public class NotEnoughGemPopUp : PopUp
{
    public NotEnoughGemPopUpListItem[] items;

    private GemShopItem bestValueItem;
    private GemShopItem mostPopularItem;

    //***********
    // Functions
    //***********

    public override void Init()
    {
        // The isInit guard makes the scan run once. GemItems must hold at least three entries,
        // because index 2 is read as the most popular pack.
        if (!isInit)
        {
            base.Init();

            // assign base
            bestValueItem = ShopManager.Instance.GemItems[0];
            // Value is quantity per unit of price, with price clamped to at least 1 so a zero
            // price cannot divide by zero. For example, 500 gems at 5 gives 100 and 1200 at 10
            // gives 120, so the second pack wins. The strict > keeps the earlier item on ties.
            Double highestValueRatio = (Double) ShopManager.Instance.GemItems[0].quantity / Math.Max(ShopManager.Instance.GemItems[0].Price, 1);

            for (int i = 1; i < ShopManager.Instance.GemItems.Count; i++)
            {
                Double valueRatio = (Double) ShopManager.Instance.GemItems[i].quantity / Math.Max(ShopManager.Instance.GemItems[i].Price, 1);

                if (valueRatio > highestValueRatio)
                {
                    bestValueItem = ShopManager.Instance.GemItems[i];
                    highestValueRatio = valueRatio;
                }
            }

            // assign second item
            items[1].AssignShopItem(bestValueItem);
            items[1].UpdateNameText(Language.Get("ui_popup_notenoughgems_bestvalue"));

            // set most popular
            mostPopularItem = ShopManager.Instance.GemItems[2];
        }
    }

    public void UpdateListItems(int gemsNeeded)
    {
        if (!isInit)
        {
            Init();
        }
        
        // first item - just enough
        
         int gemsDiff = gemsNeeded - PlayerSystem.Instance.DisplayedGems;
         GemShopItem justEnoughItem = null;
         int justEnoughQuantity = int.MaxValue;
         
         for (int i = 0; i < ShopManager.Instance.GemItems.Count; i++)
         {
              // A pack must strictly exceed the shortfall, and the smallest such pack wins. For
              // example, if 300 are needed and 100 are shown, the difference is 200; with packs of
              // 200, 500 and 1200, the 200 pack fails the strict test and 500 is chosen.
              if (ShopManager.Instance.GemItems[i].quantity > gemsDiff && ShopManager.Instance.GemItems[i].quantity < justEnoughQuantity)
              {
                  justEnoughItem = ShopManager.Instance.GemItems[i];
                  justEnoughQuantity = ShopManager.Instance.GemItems[i].quantity;
              }
         }
         
         // If no pack exceeds the shortfall, the best value pack is offered instead.
         if (justEnoughItem == null)
         {
             justEnoughItem = bestValueItem;
         }
         
         items[0].AssignShopItem(justEnoughItem);
         items[0].UpdateNameText(Language.Get("ui_popup_notenoughgems_justenough"));
         
         // second item - most popular/best value

         if (justEnoughItem == bestValueItem)
         {
             items[1].AssignShopItem(mostPopularItem);
             items[1].UpdateNameText(Language.Get("ui_popup_notenoughgems_mostpopular"));
         }
         else
         {
             items[1].AssignShopItem(bestValueItem);
             items[1].UpdateNameText(Language.Get("ui_popup_notenoughgems_bestvalue"));
         }
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
    }
}
