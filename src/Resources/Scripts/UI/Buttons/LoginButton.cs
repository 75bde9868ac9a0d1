/*
 * Toggle sprite button whose caption is replaced through its text mesh.
 */
using UnityEngine;

public class LoginButton : ToggleSpriteButton
{
    public tk2dTextMesh textMesh;

    public void UpdateText(string text)
    {
        textMesh.SetText(text);
    }
}
