/*
 * Tab button that moves along z when its enabled state changes. Enabling sends it back to the
 * recorded original z and shows a dim overlay. Disabling brings it forward to frontPositionZ and
 * hides the overlay.
 */
using UnityEngine;

public class MenuTabButton : SpriteButton
{
    public GameObject dimOverlay;
    public float frontPositionZ = -0.1f;

    private Transform thisTransform;
    /// <summary>
    /// Local z captured once in Awake and restored by SendToBack.
    /// </summary>
    private float originalZ;

    #region UI Button Events intialization and handlers.

    public override bool IsEnabled
    {
        get { return base.IsEnabled; }
        set
        {
            base.IsEnabled = value;

            if (thisTransform == null)
            {
                // The setter can run before Unity calls Awake, so the transform and original z are
                // captured here first.
                Awake();
            }
            
            if (value)
            {
                SendToBack();
                dimOverlay.SetActive(true);
            }
            else
            {
                BringToFront();
                dimOverlay.SetActive(false);
            }
        }
    }

    #endregion

    protected override void Awake()
	{
        base.Awake();

        if (thisTransform == null)
        {
            thisTransform = transform;

            // if the button's orginal z position change you need to update the originalZ
            originalZ = thisTransform.localPosition.z;
        }
	}

    public void BringToFront()
    {
        thisTransform.SetLocalPositionZ(frontPositionZ);
    }

    public void SendToBack()
    {
        thisTransform.SetLocalPositionZ(originalZ);
    }
}
