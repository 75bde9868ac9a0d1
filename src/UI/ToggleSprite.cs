using UnityEngine;

[RequireComponent(typeof(tk2dBaseSprite))]
public class ToggleSprite : MonoBehaviour
{
    public tk2dSpriteData enabledSprite;
    public tk2dSpriteData disabledSprite;

    protected tk2dBaseSprite buttonGraphicSprite;

    protected bool isEnabled = true;

    // This is to get around the problem of Awake() being called after subscription of
    // events, or the object may be not yet initialized before subscription of events.
    protected tk2dBaseSprite ButtonGraphicSprite
    {
        get
        {
            if (buttonGraphicSprite == null)
            {
                buttonGraphicSprite = GetComponent<tk2dBaseSprite>();
            }
            return buttonGraphicSprite;
        }
    }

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
            UpdateButtonGraphicSprite();
        }
    }

    protected virtual void UpdateButtonGraphicSprite()
    {
        if (isEnabled)
        {
            ButtonGraphicSprite.SetSprite(enabledSprite);
        }
        else
        {
            ButtonGraphicSprite.SetSprite(disabledSprite);
        }
    }
}
