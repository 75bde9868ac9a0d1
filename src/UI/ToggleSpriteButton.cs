/*
 * Button whose enabled state also switches an optional ToggleSprite between its enabled and
 * disabled sprites.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class ToggleSpriteButton : SpriteButton
{
    [FormerlySerializedAs("buttonSprite")]
    public ToggleSprite buttonToggleSprite;

    public override bool IsEnabled
    {
        get
        {
            return base.IsEnabled;
        }
        set
        {
            base.IsEnabled = value;

            // The sprite link may be left unset.
            if (buttonToggleSprite != null)
            {
                buttonToggleSprite.IsEnabled = value;
            }
        }
    }
}
