/*
 * Yes/no pop-up driven by callbacks that the caller passes through ShowPopUp or SetCallbacks. Each
 * callback is cleared after it runs, so it fires at most once per assignment. The close button and
 * CancelPopUp both take the no path, which also hides the pop-up; the yes path leaves hiding to
 * its callback or caller.
 */
using System;

public class OptionPopUp : PopUp
{
    public SpriteButton yesButton;
    public SpriteButton noButton;

    private Action onOptionYesCallback;
    private Action onOptionNoCallback;

    //***********
    // Functions
    //***********

    public override void Init()
    {
        base.Init();

        yesButton.OnClick += YesButtonClickHandler;
        noButton.OnClick += NoButtonClickHandler;
    }

    protected virtual void YesButtonClickHandler()
    {
        // The button is disabled before the callback runs, so a repeated click cannot invoke it
        // again before the pop-up is shown anew.
        yesButton.IsEnabled = false;
        onOptionYesCallback?.Invoke();
        onOptionYesCallback = null;
    }

    protected virtual void NoButtonClickHandler()
    {
        noButton.IsEnabled = false;
        onOptionNoCallback?.Invoke();
        onOptionNoCallback = null;
        HidePopUp();
    }

    /// <summary>
    /// Closing counts as answering no, so the no callback runs and the pop-up hides.
    /// </summary>
    protected override void CloseButtonClickHandler()
    {
        NoButtonClickHandler();
    }

    public virtual void ShowPopUp(Action _onOptionYesCallback, Action _onOptionNoCallback = null)
    {
        onOptionYesCallback = _onOptionYesCallback;
        onOptionNoCallback = _onOptionNoCallback;
        ShowPopUp();
    }

    public virtual void SetCallbacks(Action _onOptionYesCallback, Action _onOptionNoCallback = null)
    {
        onOptionYesCallback = _onOptionYesCallback;
        onOptionNoCallback = _onOptionNoCallback;
    }

    public override void CancelPopUp()
    {
        NoButtonClickHandler();
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        // When delayButtonsEnabling is set, the buttons stay disabled here until EnableButtons is
        // called elsewhere.
        if (!delayButtonsEnabling)
        {
            EnableButtons();
        }
    }

    public override void EnableButtons()
    {
        base.EnableButtons();
        yesButton.IsEnabled = true;
        noButton.IsEnabled = true;
    }

    public override void DisableButtons()
    {
        base.DisableButtons();
        yesButton.IsEnabled = false;
        noButton.IsEnabled = false;
    }
}
