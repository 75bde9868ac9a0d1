/// <summary>
/// Closing this popup by button or CancelPopUp hides it and then restarts the game; an overlay
/// click only hides it.
/// </summary>
public class RestartPopUp : PopUp
{
	protected override void CloseButtonClickHandler()
	{
		base.CloseButtonClickHandler();
		MonoSingleton<GameManager>.Instance.RestartGame();
	}
}
