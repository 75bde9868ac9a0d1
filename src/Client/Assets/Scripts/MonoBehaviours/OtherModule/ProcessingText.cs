/*
 * Shows a fixed text followed by a dot count that cycles every interval seconds. The count runs
 * from 1 up to dotsAmount, then falls back to none.
 */
using UnityEngine;

public class ProcessingText : MonoBehaviour
{
    #region Members

    private const string DOT = ".";
    public tk2dTextMesh textMesh;
    public string text;
    public int dotsAmount;
    public float interval = 0.5f;
    private int dotsCount = 0;
    #endregion Members

    void Start()
    {
        // The room for the text plus the most dots shown, plus 3 spare characters.
        textMesh.maxChars = text.Length + dotsAmount + 3;
        textMesh.SetText(text, false);

        // The method is looked up by its name string, so renaming it stops the animation. The
        // first tick comes after one interval.
        InvokeRepeating("UpdateTextRepeating", interval, interval);
    }

    private void UpdateTextRepeating()
    {
        string dotsString = string.Empty;

        // With dotsAmount 3 and starting from 0 the ticks show ".", "..", "...", "", ".", and so
        // on.
        if (dotsCount >= dotsAmount)
        {
            dotsCount = 0;
        }
        else
        {
            dotsCount++;
        }

        for (int i = 0; i < dotsCount; i++)
        {
            dotsString += DOT;
        }

        textMesh.SetText(text + dotsString, false);
    }
}
