/// <summary>
/// Identifiers for background music, with separate intro and loop entries.
/// </summary>
public enum Music {
	BGM_INTRO,
	BGM_LOOP
}
