using UnityEngine;

/// <summary>
/// The game's settings from the server's definitions. Other managers read them in their Awake, so this one wakes first.
/// </summary>
public class GlobalConfig : MonoBehaviour
{
    public static GlobalConfig instance;

    public ConfigData data;

    void Awake()
    {
        instance = this;
        GamesparksManager.instance.GetRuntimeData<ConfigData>("defs_config", (config) => data = config);
    }
}
