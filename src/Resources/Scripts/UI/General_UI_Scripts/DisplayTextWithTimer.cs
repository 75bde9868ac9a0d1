/*
 * Shows a short-lived message with an optional countdown, icon and background, then fades it out
 * and deactivates the object. Show restores full alpha and repositions the timer and icon beside
 * the text. With a delegate, Update polls it every frame and updates the timer text until it
 * returns zero or less, then fades. Without a delegate, the timer is hidden and the fade starts at
 * once.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class DisplayTextWithTimer : MonoBehaviour
{
    public tk2dTextMesh mainTextMesh;
    public tk2dTextMesh timerTextMesh;
    public float fadeOutTime;
    public tk2dBaseSprite iconSprite;
    public tk2dBaseSprite bgSprite;

    /// <summary>
    /// Returns the remaining seconds; null means no countdown is running.
    /// </summary>
    private Func<float> timerFunction;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (timerFunction != null)
        {
            var remainingTime = timerFunction();

            if (remainingTime > 0)
            {
                UpdateTimerText(remainingTime);
            }
            else
            {
                UpdateTimerText(0);
                // Cleared before fading so the fade is started only once.
                timerFunction = null;
                FadeOut();
            }
        }
    }    

    public void UpdateDisplayText(string text)
    {
        mainTextMesh.SetText(text);
    }

    public void UpdateTimerText(float seconds)
    {
        timerTextMesh.SetText(seconds.SecondsToMinutesString());
    }

    public void UpdateIconSprite(tk2dSpriteData spriteData)
    {
        iconSprite.SetSprite(spriteData);
    }

    public void Show(Func<float> timerDelegate = null)
    {
        // Kills any running fade so its completion cannot hide the object that is being shown
        // again.
        DOTween.Kill(mainTextMesh);
        DOTween.Kill(timerTextMesh);
        DOTween.Kill(iconSprite);
        DOTween.Kill(bgSprite);

        mainTextMesh.SetAlpha(1);
        timerTextMesh.SetAlpha(1);
        iconSprite.SetAlpha(1);
        bgSprite.SetAlpha(0.5f);

        gameObject.SetActive(true);

        UpdateComponentPositions();

        if (timerDelegate == null)
        {
            timerTextMesh.SetAlpha(0);
            FadeOut();
        }
        else
        {
            timerFunction = timerDelegate;
        }
    }

    void UpdateComponentPositions()
    {
        mainTextMesh.ForceBuild();
        var mainTextSize = mainTextMesh.GetEstimatedMeshBoundsForString(mainTextMesh.text);

        // The timer sits 20 units right of the text's right edge and the icon 20 units left of its
        // left edge.
        timerTextMesh.transform.SetPositionX(mainTextSize.max.x+20);
        iconSprite.transform.SetPositionX(mainTextSize.min.x-20);
    }

    void FadeOut()
    {        
        // Only the main text's tween deactivates the object; the other tweens use the same
        // duration.
        mainTextMesh.DOToAlpha(0, fadeOutTime).OnComplete(() => gameObject.SetActive(false));
        timerTextMesh.DOToAlpha(0, fadeOutTime);
        iconSprite.DOToAlpha(0, fadeOutTime);
        bgSprite.DOToAlpha(0, fadeOutTime);
    }
}
