/*
 * Shows one skill row in a creature details pop-up. The setters push a name, description, icon or
 * level into their tk2d widgets, and SetActive swaps between two looks.
 */
using UnityEngine;

public class AutoCreatureDetailsPopUpSkillItem : MonoBehaviour
{
	public tk2dBaseSprite iconSprite;

	public tk2dTextMesh nameText;

	public tk2dTextMesh descriptionText;

	public tk2dBaseSprite iconShadowSprite;

	public tk2dTextMesh skillLevelText;

	public void UpdateName(string name)
	{
		nameText.SetText(name);
	}

	public void UpdateDescription(string description)
	{
		descriptionText.SetText(description);
	}

	public void UpdateIcon(tk2dSpriteData spriteData)
	{
		iconSprite.SetSprite(spriteData);
	}

	public void UpdateSkillLevel(int level)
	{
		skillLevelText.SetText(string.Format(Language.Get("ui_textformat_level_2lines"), level));
	}

	public void SetActive(bool active)
	{
		// When active, the row is fully opaque, the shadow is hidden and the level label is off.
		// When inactive, the row is at half alpha, the shadow is shown and the level label is on.
		if (active)
		{
			iconSprite.SetAlpha(1f);
			nameText.SetAlpha(1f);
			descriptionText.SetAlpha(1f);
			iconShadowSprite.SetAlpha(0f);
			skillLevelText.gameObject.SetActive(false);
		}
		else
		{
			iconSprite.SetAlpha(0.5f);
			nameText.SetAlpha(0.5f);
			descriptionText.SetAlpha(0.5f);
			iconShadowSprite.SetAlpha(1f);
			skillLevelText.gameObject.SetActive(true);
		}
	}
}
