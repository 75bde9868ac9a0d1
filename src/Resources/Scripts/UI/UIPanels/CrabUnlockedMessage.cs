/*
 * Shows an unlock message with a crab sprite. It fades the background in, sweeps the message from
 * X 2500 to -2500 over three seconds and fades the background out. When the 3.4-second sequence
 * ends, it deactivates the object.
 */
using UnityEngine;
using DG.Tweening;

public class CrabUnlockedMessage : MonoBehaviour
{
    public tk2dTextMesh messageText;
    public tk2dBaseSprite background;
    public Transform messageTransform;
    public tk2dBaseSprite crabSprite;

    public AnimationCurve easingCurve;

    public void Show(string message, tk2dSpriteData crab)
    {
        messageText.SetText(message);
        crabSprite.SetSprite(crab);

        background.SetAlpha(0);
        messageTransform.SetPositionX(2500);

        gameObject.SetActive(true);

        DOTween.Sequence()
            .Append(background.DOToAlpha(0.4f, 0.2f))
            .Append(messageTransform.DOMoveX(-2500, 3f).SetEase(easingCurve))
            .Append(background.DOToAlpha(0, 0.2f))
            .OnComplete(() =>
                {
                    gameObject.SetActive(false);
                });
    }
}
