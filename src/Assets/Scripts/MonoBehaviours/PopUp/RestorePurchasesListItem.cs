/*
 * On click, asks the shop manager to restore purchases; when that completes, it re-syncs the
 * displayed gems and then shows the restore-successful pop-up.
 */
using UnityEngine;

public class RestorePurchasesListItem : MonoBehaviour
{
    public SpriteButton restoreButton;
    void Start()
    {
        restoreButton.OnClick += RestoreButtonClickHandler;
    }

    private void RestoreButtonClickHandler()
    {
        MonoSingleton<ShopManager>.Instance.RestorePurchases(() =>
        {
            PlayerSystem.Instance.SyncDisplayedGems();
            MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.RESTORE_SUCCESSFUL);
        });
    }
}
