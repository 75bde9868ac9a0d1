/*
 * Swaps a tk2d sprite among three assigned sprites according to SpriteMode; setting the mode
 * redraws only when the value changes.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dBaseSprite))]
public class ThreeModeSprite : MonoBehaviour
{
    public enum Mode
    {
        Enabled,
        Disabled,
        AlternateEnabled
    }

    public tk2dSpriteData enabledSprite;
    public tk2dSpriteData disabledSprite;
    public tk2dSpriteData alternateEnabledSprite;

    protected tk2dBaseSprite buttonGraphicSprite;

    /// <summary>
    /// Defaults to Enabled, the first enum value, so setting Enabled on a fresh instance doesn't
    /// redraw. Call UpdateButtonGraphicSprite to apply the initial sprite.
    /// </summary>
    protected Mode spriteMode;

    // This is to get around the problem of Awake() being called after subscription of
    // events, or the object may be not yet initialized before subscription of events.
    protected tk2dBaseSprite ButtonGraphicSprite
    {
        get
        {
            if (buttonGraphicSprite == null)
            {
                // RequireComponent guarantees the component exists on this object, and the result
                // is cached after the first lookup.
                buttonGraphicSprite = GetComponent<tk2dBaseSprite>();
            }
            return buttonGraphicSprite;
        }
    }

    public Mode SpriteMode
    {
        get
        {
            return spriteMode;
        }
        set
        {
            if (spriteMode == value)
                return;

            spriteMode = value;
            UpdateButtonGraphicSprite();
        }
    }

    public virtual void UpdateButtonGraphicSprite()
    {
        // Any mode outside the three cases leaves the current sprite in place.
        switch (spriteMode)
        {
            case Mode.Enabled:
                ButtonGraphicSprite.SetSprite(enabledSprite);
                break;
            case Mode.Disabled:
                ButtonGraphicSprite.SetSprite(disabledSprite);
                break;
            case Mode.AlternateEnabled:
                ButtonGraphicSprite.SetSprite(alternateEnabledSprite);
                break;
        }
    }
}
