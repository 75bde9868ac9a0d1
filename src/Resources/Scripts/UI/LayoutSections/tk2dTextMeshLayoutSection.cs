/*
 * Provides one text mesh as a layout section, with text that is either literal or looked up
 * through Language. GetTextMesh creates the mesh on first use and caches it, so Width, Height and
 * CreateSection all work on the same instance. CreateSection then parents it and positions it by
 * anchor.
 */
using System;
using UnityEngine;


[Serializable]
public class tk2dTextMeshLayoutSection : AutoLayoutSection
{
    public tk2dTextMesh textMeshPrefab;

    public string text;
    public bool isLocalizedText;
    public string localizationId;
    public string localizationSheetName;
    public TextAnchor textAnchor;

    /// <summary>
    /// Created on the first GetTextMesh call, and its text is set only then.
    /// </summary>
    private tk2dTextMesh _textMesh;
    
    public override void CreateSection(AutoVerticalLayout parent, Bounds bounds)
    {
        var textMesh = GetTextMesh();
        var textMeshGo = textMesh.gameObject;

        textMeshGo.transform.SetParent(parent.transform);

        // Other anchors keep the instantiated local position, but the anchor is still assigned
        // below.
        switch (textAnchor)
        {
            case TextAnchor.UpperLeft:
                // Subtracting (x, -y, z) moves left, up and toward the front, to the top-left
                // corner of the bounds.
                textMeshGo.transform.localPosition = bounds.center - new Vector3(bounds.extents.x, -bounds.extents.y, bounds.extents.z);
                break;
            case TextAnchor.MiddleCenter:
                textMeshGo.transform.localPosition = bounds.center;
                break;
        }

        textMesh.anchor = textAnchor;
        
        
    }

    public override float Width
    {
        get
        {
            return GetTextMesh().GetEstimatedMeshBoundsForString(Text).size.x;
        }
    }

    public override float Height
    {
        get
        {
            return GetTextMesh().GetEstimatedMeshBoundsForString(Text).size.y;
        }
    }

    public override float Depth
    {
        get
        {
            return 0f;
        }
    }

    public string Text
    {
        get
        {
            if (isLocalizedText)
            {
                return Language.Get(localizationId, localizationSheetName);
            }
            else
            {
                return text;
            }
        }
    }

    public tk2dTextMesh GetTextMesh()
    {
        if (_textMesh == null)
        {
            _textMesh = GameObject.Instantiate(textMeshPrefab.gameObject).GetComponent<tk2dTextMesh>();
            
            _textMesh.SetText(Text);
        }

        return _textMesh;
    }
}
