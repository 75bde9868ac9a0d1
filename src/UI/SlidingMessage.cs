/*
 * Slides a message banner in from off-screen with DOTween and back out again, optionally hiding it
 * after a delay. Every sequence uses the GameObject as its id, so show, hide and disable each kill
 * the running one first.
 */
using UnityEngine;
using DG.Tweening;

public class SlidingMessage : MonoBehaviour
{
    public tk2dUILayout uiLayout;
    public Transform backgroundTransform;
    public Transform messageTransform;
    public tk2dBaseSprite iconSprite;
    public tk2dTextMesh messageText;
    public SpriteButton closeButton;
    public float tweenDuration = 0.5f;

    /// <summary>
    /// Used for the off-screen positions; Init replaces it with the measured layout width.
    /// </summary>
    float layoutWidth = 1080f;

    bool isInit;

    void Start()
    {
        Init();
        closeButton.OnClick += HideMessage;
    }

    public void Init()
    {
        // Init is called from both Start and ShowMessage, so showing before Start still measures
        // the layout exactly once.
        if (isInit) return;

        uiLayout.FitToCamera(UIManager.Instance.uiCamera, Tk2dExtensions.CameraFitMode.StretchHorizontal);
        layoutWidth = uiLayout.GetBoundsWidth();

        isInit = true;
    }

    public void SetMessage(string message, tk2dSpriteData iconSpriteData)
    {
        messageText.SetText(message, true);
        iconSprite.SetSprite(iconSpriteData);
    }

    public void ShowMessage(float autoHideDuration = -1f)
    {
        Init();

        DOTween.Kill(gameObject, false);

        closeButton.gameObject.SetActive(true);
        // With a width of 1080, the background starts at -648 and slides to 540, while the message
        // starts at 1188 and slides to 0.
        backgroundTransform.SetLocalPositionX(-layoutWidth * 0.6f);
        messageTransform.SetLocalPositionX(layoutWidth * 1.1f);

        var sequence = DOTween.Sequence();

        sequence.AppendCallback(() => { gameObject.SetActive(true); });

        sequence.Append(backgroundTransform.DOLocalMoveX(layoutWidth * 0.5f, tweenDuration).SetEase(Ease.InQuart))
            .Join(messageTransform.DOLocalMoveX(0f, tweenDuration).SetEase(Ease.InQuart))
            .SetId(gameObject);


        if (autoHideDuration > 0f)
        {
            sequence.AppendInterval(autoHideDuration).AppendCallback(HideMessage);
        }
        else
        {
            // Without a positive delay, the message stays up until HideMessage is called, and the
            // close button is hidden.
            closeButton.gameObject.SetActive(false);
        }
    }

    public void HideMessage()
    {
        DOTween.Kill(gameObject, false);

        DOTween.Sequence().SetId(gameObject)
            .Append(backgroundTransform.DOLocalMoveX(-layoutWidth * 0.6f, tweenDuration).SetEase(Ease.OutQuart))
            .Join(messageTransform.DOLocalMoveX(layoutWidth * 1.1f, tweenDuration).SetEase(Ease.OutQuart))
            .OnComplete(() => { gameObject.SetActive(false); });
    }

    void OnDisable()
    {
        DOTween.Kill(gameObject, false);
    }
}
