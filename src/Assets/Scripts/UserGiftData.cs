/// <summary>
/// A gift's kind, Pearl being the only one, and its amount.
/// </summary>
public class UserGiftData
{
    public enum GiftType
    {
        Pearl
    }

    public GiftType type;

    public int amount;
}
