/*
 * Base button that turns tk2dUIItem clicks into OnClick and OnClickUIItem events and plays success
 * or failure audio depending on IsEnabled. Subclasses can replace the item through GetUIItem and
 * override the click handling or the enabled setter.
 */
using System;
using UnityEngine;

public class SpriteButton : MonoBehaviour
{
    public tk2dUIItem uiItem;
    public bool enableSyncUiItem;
    public Audio clickAudio = Audio.BUTTON_CLICK_SUCCESS;
    public Audio disabledAudio = Audio.BUTTON_CLICK_FAIL;

    protected bool isEnabled = true;

    public virtual bool IsEnabled
    {
        get
        {
            return isEnabled;
        }
        set
        {
            if (isEnabled == value)
                return;

            isEnabled = value;

            // With enableSyncUiItem set, the tk2dUIItem component is enabled or disabled along
            // with the button.
            if (enableSyncUiItem)
                GetUIItem().enabled = isEnabled;
        }
    }

    protected virtual void Awake()
    {
        // Subscribes through the virtual GetUIItem, so an override decides which item drives
        // clicks.
        GetUIItem().OnClickUIItem += UIItemClickHandler;
    }

    protected virtual void Start()
    {
    }

    protected virtual void UIItemClickHandler(tk2dUIItem uiItem)
    {
        if (isEnabled)
        {
            TriggerClick();
            PlayClickAudio();
        }
        else
        {
            PlayDisabledAudio();
        }
    }

    protected void TriggerClick()
    {
        if (OnClick != null)
        {
            OnClick();
        }

        if (OnClickUIItem != null)
        {
            OnClickUIItem(GetUIItem());
        }
    }

    public virtual tk2dUIItem GetUIItem()
    {
        return uiItem;
    }

    public event Action OnClick;
    public event Action<tk2dUIItem> OnClickUIItem;

    protected virtual void PlayClickAudio()
    {
        // Setting either audio field to Audio.NONE turns that sound off.
        if (clickAudio != Audio.NONE)
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(clickAudio);
        }
    }

    protected virtual void PlayDisabledAudio()
    {
        if (disabledAudio != Audio.NONE)
        {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(disabledAudio);
        }
    }
}
