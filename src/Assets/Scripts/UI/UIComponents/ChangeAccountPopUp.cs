/// <summary>
/// Adds nothing to OptionPopUp; all of its behaviour comes from that base class.
/// </summary>
public class ChangeAccountPopUp : OptionPopUp
{
}
