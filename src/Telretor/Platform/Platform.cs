namespace Telretor.Platform
{
    public static class Media
    {
        /// <summary>
        /// Opens the app's page in the store of this platform (Android: by its bundle).
        /// </summary>
        public static void OpenApplication(string id, string bundle)
        {
            UnityEngine.Application.OpenURL("market://details?id=" + bundle);
        }
    }

    public static class Share
    {
        public enum State
        {
            SUCCESS,
            CANCEL,
            FAIL
        }

        public enum Service
        {
            NONE,
            OTHER
        }
    }
}

namespace Telretor.Platform.Firebase
{
    /// <summary>
    /// Analytics: each event is logged.
    /// </summary>
    public static class Events
    {
        public static void Send(string name, string parameter = null, long value = 0)
        {
            UnityEngine.Debug.Log(parameter == null ? "Event " + name : "Event " + name + " " + parameter + "=" + value);
        }
    }

    public static class Parameters
    {
        /// <summary>
        /// Sends the player's properties again; this log has none of its own.
        /// </summary>
        public static void Update()
        {
            UnityEngine.Debug.Log("Event parameters");
        }
    }
}
