/*
 * Base popup behaviour that shows and hides its own GameObject, plays the show or hide sound when
 * the AudioManager singleton is ready, and raises OnPopUpShown or OnPopUpHidden. Init is guarded
 * by isInit and is called from Awake, Start, ShowPopUp and HidePopUp, so the close button and
 * overlay click handlers are wired once, whichever entry point runs first. SendToBack and
 * BringToFront toggle the object without sound or events. Subclasses hook in by overriding the
 * click handlers and PrepareBeforeShowPopUp.
 */
using System;
using UnityEngine;

public class PopUp : MonoBehaviour
{
	public SpriteButton closeButton;

	public tk2dUIItem blackOverlayUiItem;

	public bool canMinimize;

	public bool willMinimizeBelow;

	public bool isCancellable = true;

	public bool closeWhenClickOutside = true;

	public bool delayButtonsEnabling;

	public float delayDuration = 0.5f;

	protected GameObject thisGameObject;

	protected bool isInit;

	protected bool isSentToBack;

	public event Action<PopUp> OnPopUpShown;

	public event Action<PopUp> OnPopUpHidden;

	protected virtual void Awake()
	{
		if (!isInit)
		{
			Init();
		}
	}

	protected virtual void Start()
	{
		if (!isInit)
		{
			Init();
		}
	}

	/// <summary>
	/// Overrides must call base so that the isInit guard still keeps handlers from being subscribed
	/// twice.
	/// </summary>
	public virtual void Init()
	{
		if (!isInit)
		{
			thisGameObject = base.gameObject;
			if (closeButton != null)
			{
				closeButton.OnClick += CloseButtonClickHandler;
			}
			if (blackOverlayUiItem != null)
			{
				blackOverlayUiItem.OnClick += OverlayClickHandler;
			}
			isInit = true;
		}
	}

	protected virtual void OverlayClickHandler()
	{
		if (closeWhenClickOutside)
		{
			HidePopUp();
		}
	}

	protected virtual void CloseButtonClickHandler()
	{
		HidePopUp();
	}

	public virtual void HidePopUp()
	{
		if (!isInit)
		{
			Init();
		}
		thisGameObject.SetActive(value: false);
		if (MonoSingleton<AudioManager>.isInstanceReady)
		{
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POPUP_HIDE);
		}
		if (this.OnPopUpHidden != null)
		{
			this.OnPopUpHidden(this);
		}
	}

	public virtual void ShowPopUp()
	{
		if (!isInit)
		{
			Init();
		}
		// This runs while the object is still inactive, so with delayButtonsEnabling the close
		// button is already disabled when it first appears.
		PrepareBeforeShowPopUp();
		thisGameObject.SetActive(value: true);
		if (MonoSingleton<AudioManager>.isInstanceReady)
		{
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POPUP_SHOW);
		}
		if (delayButtonsEnabling)
		{
			// EnableButtons is called by name after delayDuration seconds, which is 0.5 by
			// default.
			Invoke("EnableButtons", delayDuration);
		}
		if (this.OnPopUpShown != null)
		{
			this.OnPopUpShown(this);
		}
	}

	public virtual void SendToBack()
	{
		thisGameObject.SetActive(value: false);
		isSentToBack = true;
	}

	public virtual void BringToFront()
	{
		// Only a popup that was sent to back is reactivated, so this never shows a popup that was
		// hidden or never shown.
		if (isSentToBack)
		{
			thisGameObject.SetActive(value: true);
		}
		isSentToBack = false;
	}

	/// <summary>
	/// This goes through CloseButtonClickHandler, so subclass overrides such as the restart in
	/// RestartPopUp also run on cancel.
	/// </summary>
	public virtual void CancelPopUp()
	{
		CloseButtonClickHandler();
	}

	protected virtual void PrepareBeforeShowPopUp()
	{
		if (delayButtonsEnabling)
		{
			DisableButtons();
		}
	}

	public virtual void EnableButtons()
	{
		if (closeButton != null)
		{
			closeButton.IsEnabled = true;
		}
	}

	public virtual void DisableButtons()
	{
		if (closeButton != null)
		{
			closeButton.IsEnabled = false;
		}
	}
}
