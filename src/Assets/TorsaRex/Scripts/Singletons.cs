/// <summary>
/// Static shortcuts that each return MonoSingleton&lt;T&gt;.Instance for one manager type. Nothing
/// is cached here, so every access goes through that Instance property.
/// </summary>
public static class Singletons {
    public static ColorSettingManager ColorSettingManager { get { return MonoSingleton<ColorSettingManager>.Instance; } }
    public static CreatureSpawnManager CreatureSpawnManager { get { return MonoSingleton<CreatureSpawnManager>.Instance; } }
    public static EffectsManager EffectsManager { get { return MonoSingleton<EffectsManager>.Instance; } }
    public static PollingHelper PollingHelper { get { return MonoSingleton<PollingHelper>.Instance; } }
    public static SpriteSettingManager SpriteSettingManager { get { return MonoSingleton<SpriteSettingManager>.Instance; } }
    public static StatisticsManager StatisticsManager { get { return MonoSingleton<StatisticsManager>.Instance; } }
    public static UIManager UIManager { get { return MonoSingleton<UIManager>.Instance; } }
}
