/// <summary>
/// A component that loads its state from the server's runtime data; GamesparksManager.GetAllRuntimeData asks every one in the scene to load.
/// </summary>
public interface IGamesparksRuntimeDataFetcher
{
    void InitialiseRuntimeData();
}
