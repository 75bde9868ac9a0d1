/*
 * Keeps an icon next to the edge of a text mesh. SetText commits the mesh so its renderer bounds
 * match the new text, and then moves the icon. Start and OnEnable also place the icon, for text
 * that was set while the object was inactive.
 */
using System;
using UnityEngine;

public class IconText : MonoBehaviour
{
    public Transform icon;
    public tk2dTextMesh textMesh;
    public MeshRenderer textMeshRenderer;

    public IconPosition iconPosition;

    public float spacing;

    // Use this for initialization
	void Start ()
	{
	    UpdateIconPosition();
	}

    void OnEnable()
    {
        UpdateIconPosition();
    }

    public void SetText(string text, bool setMaxChars = true)
    {
        textMesh.SetText(text, setMaxChars);
        // Commit has to run before the bounds are read; otherwise the icon would be placed against
        // the old text width.
        textMesh.Commit();

        UpdateIconPosition();
    }

    public void UpdateIconPosition()
    {
        if (textMeshRenderer != null)
        {
            var rendererBounds = textMeshRenderer.bounds;

            // Zero-size bounds are skipped, so the icon keeps its last position.
            if (!rendererBounds.size.Equals(Vector3.zero))
            {
                switch (iconPosition)
                {
                    case IconPosition.Left:
                        // Only X moves. A Left icon sits spacing units left of the text, so min.x
                        // 2 and spacing 0.5 put it at 1.5.
                        icon.SetPositionX(rendererBounds.min.x-spacing);
                        break;
                    case IconPosition.Right:
                        icon.SetPositionX(rendererBounds.max.x+spacing);
                        break;
                }
            }
        }
    }

    public void SetTextColor(Color _color)
    {
        textMesh.color = _color;
    }
    
    public void ShowIcon()
    {
        if(!icon.gameObject.activeSelf)
        {
            icon.gameObject.SetActive(true);
        }
    }
    
    public void HideIcon()
    {
        if (icon.gameObject.activeSelf)
        {
            icon.gameObject.SetActive(false);
        }
    }

    public enum IconPosition
    {
        Left,
        Right
    }
}
