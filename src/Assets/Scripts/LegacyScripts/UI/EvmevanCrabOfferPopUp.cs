/*
 * Runs a time-limited bundle offer popup that shows the bundle's price, a countdown until the
 * offer expires, and a buy button. Before each show, PrepareBeforeShowPopUp may start a fresh
 * offer window, reads the remaining seconds from PlayerSystem and restarts the countdown. Update
 * then counts down every frame and swaps the label once the time reaches zero. A completed
 * purchase hides the popup and the offer button, then plays an effect that ends in a gem burst.
 */
using System;
using UnityEngine;

public class EvmevanCrabOfferPopUp : PopUp
{
    public tk2dTextMesh priceText;
    public tk2dTextMesh timeText;
    public tk2dTextMesh timeLabel;
    public SpriteButton buyButton;

    private float timeRemaining;
    private bool isUpdating = true;

    public override void Init()
    {
        base.Init();

        buyButton.OnClick += BuyButtonClickHandler;
    }

    private void BuyButtonClickHandler()
    {
        BundleShopItem evmevanCrabShopItem = MonoSingleton<ShopManager>.Instance.FindItem("com.evmevan.crabwar.bundle.evmevancrab") as BundleShopItem;

        MonoSingleton<ShopManager>.Instance.RequestItemPurchase(evmevanCrabShopItem, (result) =>
        {
            HidePopUp();
            MonoSingleton<UIManager>.Instance.HideEvmevanCrabOfferButton(true);

            // The gem burst runs in the effect's final callback, and its count comes from entry
            // index 1 of the bundle's bundledItemQuantity.
            MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.BuyEvmevanCrab, null, null, null, null, false, null,
                () => { MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(evmevanCrabShopItem.bundledItemQuantity[1], 6, new Vector3(0, 270, -40)); } );
        });
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        ShopItem evmevanCrabShopItem = MonoSingleton<ShopManager>.Instance.FindItem("com.evmevan.crabwar.bundle.evmevancrab");
        priceText.SetText(evmevanCrabShopItem.FormattedPrice);

        // CompareTo below zero means the last offer date plus 72 hours lies before the current
        // server time, so the offer has lapsed. For example, a date set at 10:00 on day 1 lapses
        // at 10:00 on day 4, and opening the popup after that resets the date to now.
        if (PlayerSystem.Instance.LastEvmevanCrabOfferDate.AddHours(72).CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) < 0)
        {
            PlayerSystem.Instance.SetEvmevanCrabOfferDate(MonoSingleton<TimeManager>.Instance.ServerUtcTime);
            // The offer button keeps its own timer, so it must recompute from the new date as
            // well.
            MonoSingleton<UIManager>.Instance.evmevanCrabOfferButton.CheckRemainingTime();
        }

        timeRemaining = PlayerSystem.Instance.EvmevanCrabOfferRemainingTime;
        UpdateRemainingTimeLabel();
        UpdateRemainingTimeText();

        // Counting is switched back on here because Update turns it off at zero, and a reopened
        // popup must tick again.
        isUpdating = true;
    }

    private void Update()
    {
        if (isUpdating)
        {
            UpdateRemainingTimeText();

            // The text is refreshed before this check, so the frame where the time crosses zero
            // already shows 0:00:00. After that the label switches once and updates stop.
            if (timeRemaining <= 0)
            {
                UpdateRemainingTimeLabel();
                isUpdating = false;
            }

            timeRemaining -= Time.deltaTime;
        }
    }

    private void UpdateRemainingTimeText()
    {
        if (timeRemaining > 0)
        {
            timeText.SetText(DateTimeEx.SecondsToHourMinutesString(timeRemaining));
        }
        else
        {
            timeText.SetText("0:00:00");
        }
    }

    private void UpdateRemainingTimeLabel()
    {
        if (timeRemaining > 0)
        {
            timeLabel.SetText(Language.Get("ui_popup_evmevancraboffer_text_offerexpirein", "Game"));
        }
        else
        {
            timeLabel.SetText(Language.Get("ui_popup_evmevancraboffer_text_offerlastchance", "Game"));
        }
    }
}
