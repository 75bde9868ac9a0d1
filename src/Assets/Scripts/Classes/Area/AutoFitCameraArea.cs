/*
 * An area that, on Awake after the base setup, resizes itself to the camera's screen extents along
 * one axis and centres itself on that axis, leaving the other axis and its size unchanged.
 */
using UnityEngine;

public class AutoFitCameraArea : RectangleArea
{
    public enum AutoFitType
    {
        None,
        FitWidth,
        FitHeight,
    }

    public AutoFitType type;
    public tk2dCamera baseCamera;
    public float margin;

    protected override void Awake()
    {
        base.Awake();
        AutoFit();
    }

    void AutoFit()
    {
        //  Get all information needed
        var thisTransform = transform;
        var screenExtents = baseCamera.ScreenExtents;

        //  Check for the type
        if (type == AutoFitType.FitWidth)
        {
            var newSize = screenExtents.width;
            thisTransform.position = new Vector3(screenExtents.center.x, thisTransform.position.y, thisTransform.position.z);
            // The margin is removed from both sides: extents 20 wide with margin 1 give width 18.
            // The None type leaves the area as placed.
            width = newSize - 2 * margin;
        }
        else if (type == AutoFitType.FitHeight)
        {
            var newSize = screenExtents.height;
            thisTransform.position = new Vector3(thisTransform.position.x, screenExtents.center.y, thisTransform.position.z);
            height = newSize - 2 * margin;
        }
    }
}
