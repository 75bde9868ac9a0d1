/*
 * Display element for one talent choice. It sets the name, the description and the icon, and its
 * IsEnabled switch turns the collider and the tk2dUIItem on or off together, so a disabled choice
 * neither receives hits nor responds as a UI item. Both components are looked up once on first use
 * and then cached.
 */
using UnityEngine;

public class PowerUpTalentChoiceItem : MonoBehaviour
{
    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public tk2dSprite iconSprite;
    public int talentId;

    private tk2dUIItem _uiItem;
    public tk2dUIItem UiItem
    {
        get
        {
            if(_uiItem == null)
            {
                _uiItem = GetComponent<tk2dUIItem>();
            }

            return _uiItem;
        }
    }

    private Collider _collider;
    private Collider thisCollider
    {
        get
        {
            if(_collider == null)
            {
                _collider = GetComponent<Collider>();
            }

            return _collider;
        }
    }

    private bool _isEnabled = true;
    /// <summary>
    /// The getter only returns the stored flag. The components change only when the setter runs, so
    /// the initial true does not enable them by itself.
    /// </summary>
    public bool IsEnabled
    {
        get
        {
            return _isEnabled;
        }
        set
        {
            _isEnabled = value;

            thisCollider.enabled = value;
            UiItem.enabled = value;
        }
    }

    public void UpdateNameText(string name)
    {
        nameText.SetText(name, true);
    }

    public void UpdateDescriptionText(string description)
    {
        descriptionText.SetText(description, true);
    }

    public void UpdateIconSprite(tk2dSpriteData sprite)
    {
        iconSprite.SetSprite(sprite);
    }
}
