/*
 * One talent row in the power-up details popup. The Update methods push a sprite or text through
 * the tk2d extension helpers. SetActive dims the row or restores it, and SetSelected shows or
 * hides the selection marker.
 */
using UnityEngine;

public class PowerUpDetailsPopUpTalentItem : MonoBehaviour
{
	public tk2dBaseSprite iconSprite;

	public tk2dTextMesh nameText;

	public tk2dTextMesh descriptionText;

	public tk2dBaseSprite selectTalentOnSprite;

	public tk2dBaseSprite selectTalentOffSprite;

	public tk2dBaseSprite shadowOverlaySprite;

	public void UpdateIconSprite(tk2dSpriteData spriteData)
	{
		tk2dSpriteDataExtension.SetSprite(iconSprite, spriteData);
	}

	public void UpdateNameText(string name)
	{
		Tk2dExtensions.SetText(nameText, name);
	}

	public void UpdateDescriptionText(string description)
	{
		Tk2dExtensions.SetText(descriptionText, description);
	}

	/// <summary>
	/// Only alpha changes here, never GameObject activity. Inactive means text at half alpha, the
	/// shadow overlay fully shown, and both select sprites hidden.
	/// </summary>
	public void SetActive(bool active)
	{
		if (active)
		{
			Tk2dExtensions.SetAlpha(nameText, 1f);
			Tk2dExtensions.SetAlpha(descriptionText, 1f);
			Tk2dExtensions.SetAlpha(shadowOverlaySprite, 0f);
			Tk2dExtensions.SetAlpha(selectTalentOnSprite, 1f);
			Tk2dExtensions.SetAlpha(selectTalentOffSprite, 1f);
		}
		else
		{
			Tk2dExtensions.SetAlpha(nameText, 0.5f);
			Tk2dExtensions.SetAlpha(descriptionText, 0.5f);
			Tk2dExtensions.SetAlpha(shadowOverlaySprite, 1f);
			Tk2dExtensions.SetAlpha(selectTalentOnSprite, 0f);
			Tk2dExtensions.SetAlpha(selectTalentOffSprite, 0f);
		}
	}

	/// <summary>
	/// The on-sprite's alpha still comes from SetActive, so a selected item that is inactive keeps
	/// an invisible marker.
	/// </summary>
	public void SetSelected(bool selected)
	{
		selectTalentOnSprite.gameObject.SetActive(selected);
	}
}
