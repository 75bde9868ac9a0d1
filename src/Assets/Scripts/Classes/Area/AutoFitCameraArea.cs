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
        var screenExtends = baseCamera.ScreenExtents;

        //  Check for the type
        if (type == AutoFitType.FitWidth)
        {
            var newSize = screenExtends.width;
            thisTransform.position = new Vector3(screenExtends.center.x, thisTransform.position.y, thisTransform.position.z);
            width = newSize - 2 * margin;
        }
        else if (type == AutoFitType.FitHeight)
        {
            var newSize = screenExtends.height;
            thisTransform.position = new Vector3(thisTransform.position.x, screenExtends.center.y, thisTransform.position.z);
            height = newSize - 2 * margin;
        }
    }
}
