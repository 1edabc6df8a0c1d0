// Stands in for the engine's ad service (UnityEngine.Advertisements): initialised with the game's services,
// supported and ready; Show plays the ad at once and reports Finished to the callback.
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        // The service initialises itself when the game starts, as it does with the engine's services enabled.
        public static bool isInitialized => true;
        public static bool isSupported => true;

        public static bool IsReady(string placementId) => isInitialized;

        public static void Show(string placementId, ShowOptions showOptions = null)
        {
            System.Console.WriteLine("[Advertisement] shown: " + placementId);
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
