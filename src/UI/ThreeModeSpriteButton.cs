/// <summary>
/// Keeps the button's enabled flag and its three-mode sprite in step. Setting ButtonMode updates
/// the sprite and then the base enabled flag. Setting IsEnabled updates the base flag and picks
/// Enabled or Disabled. Both paths go through ChangeButtonMode, which stores the mode and pushes it
/// to buttonThreeModeSprite only when it changes.
/// </summary>
public class ThreeModeSpriteButton : SpriteButton
{
    public ThreeModeSprite buttonThreeModeSprite;

    protected ThreeModeSprite.Mode buttonMode;

    public virtual ThreeModeSprite.Mode ButtonMode
    {
        get
        {
            return buttonMode;
        }
        set
        {
            if (buttonMode == value)
                return;

            ChangeButtonMode(value);

            switch (value)
            {
                case ThreeModeSprite.Mode.Enabled:
                case ThreeModeSprite.Mode.AlternateEnabled:
                    // Uses base.IsEnabled instead of IsEnabled, because the override below would
                    // replace AlternateEnabled with Enabled.
                    base.IsEnabled = true;
                    break;
                case ThreeModeSprite.Mode.Disabled:
                    base.IsEnabled = false;
                    break;
            }
        }
    }

    public override bool IsEnabled
    {
        get
        {
            return base.IsEnabled;
        }
        set
        {
            base.IsEnabled = value;

            if (value)
            {
                ChangeButtonMode(ThreeModeSprite.Mode.Enabled);
            }
            else
            {
                ChangeButtonMode(ThreeModeSprite.Mode.Disabled);
            }
        }
    }

    protected virtual void ChangeButtonMode(ThreeModeSprite.Mode mode)
    {
        if (buttonMode == mode)
            return;

        buttonMode = mode;
        buttonThreeModeSprite.SpriteMode = mode;
    }
}
