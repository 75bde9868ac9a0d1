/*
 * Plays a boss banner. It resets the background to transparent and moves the sprite to X 1500. It
 * then fades the background to 0.4, slides the sprite in to 0 and holds it for one second. Finally
 * it slides the sprite out to -1500, fades the background and deactivates the object, 2.2 seconds
 * in all.
 */
using UnityEngine;
using DG.Tweening;

public class BossMessage : MonoBehaviour
{
    public tk2dBaseSprite background;
    public Transform bossMessageSpriteTransform;

    public void Show()
    {
        // Any earlier sequence tagged with this component is completed first, so a repeated Show
        // starts from a finished state.
        DOTween.Complete(this);

        background.SetAlpha(0);
        bossMessageSpriteTransform.SetPositionX(1500);

        gameObject.SetActive(true);

        DOTween.Sequence()
            .Append(background.DOToAlpha(0.4f, 0.2f))
            .Append(bossMessageSpriteTransform.DOMoveX(0, 0.4f).SetEase(Ease.InCubic))
            .AppendInterval(1f)
            .Append(bossMessageSpriteTransform.DOMoveX(-1500, 0.4f).SetEase(Ease.OutCubic))
            .Append(background.DOToAlpha(0, 0.2f))
            .OnComplete(() =>
                {
                    gameObject.SetActive(false);
                })
            .SetId(this);
    }
}
