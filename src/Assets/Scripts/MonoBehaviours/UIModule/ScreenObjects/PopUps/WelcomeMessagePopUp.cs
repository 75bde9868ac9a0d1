/*
 * Name-entry popup: its content slides down from y=900 to 0 when shown and back up before the base
 * hide runs. The close button starts disabled and turns on only once the name text is at least
 * four characters long. Pressing it stores the text as the player's name and pushes the name to
 * UIManager.
 */
using UnityEngine;
using DG.Tweening;

public class WelcomeMessagePopUp : PopUp
{
	public Transform contentTransform;
	public tk2dUITextInput textInput;

    public override void Init()
    {
        base.Init();

        textInput.OnTextChange += NameTextInputTextChangeHandler;
    }

    public override void ShowPopUp()
    {
        base.ShowPopUp();

        contentTransform.SetPositionY(900f);
        contentTransform.DOMoveY(0f, 1f, false).SetEase(Ease.OutBack);
    }

    public override void HidePopUp()
    {
        contentTransform.DOMoveY(900f, 1f, false).SetEase(Ease.InBack)
			.OnComplete(() => { base.HidePopUp(); });
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        closeButton.IsEnabled = false;
    }

    protected override void CloseButtonClickHandler()
    {
        //Set Login Name
        base.CloseButtonClickHandler();

        // This runs after the base close handler, then the button is disabled again so the name
        // cannot be submitted twice from one showing.
        PlayerSystem.Instance.Name = textInput.Text;
        MonoSingleton<UIManager>.Instance.UpdatePlayerName(PlayerSystem.Instance.Name);
        closeButton.IsEnabled = false;
    }

    private void NameTextInputTextChangeHandler(tk2dUITextInput textInput)
    {
        // "Ann" (3 characters) keeps the button off; "Anna" (4) turns it on.
        if(textInput.Text.Length < 4)
        {
            closeButton.IsEnabled = false;
        }
        else
        {
            closeButton.IsEnabled = true;
        }
    }
}
