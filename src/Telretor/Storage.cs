using UnityEngine;

namespace Telretor
{
    /// <summary>
    /// The game's saved values, kept in PlayerPrefs.
    /// </summary>
    public static class Storage
    {
        public static bool GetBool(string key) => PlayerPrefs.GetInt(key) == 1;
        public static int GetInt(string key) => PlayerPrefs.GetInt(key);
        public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);
        public static void Save() => PlayerPrefs.Save();
        public static void Clear() => PlayerPrefs.DeleteAll();
    }

    public static class Times
    {
        /// <summary>
        /// Seconds since 1970, UTC.
        /// </summary>
        public static int Now()
        {
            return (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// True when at least that many days have passed since the time saved under the key; a
        /// key never saved counts as long ago.
        /// </summary>
        public static bool DaysElapsedSince(string key, int days)
        {
            return Now() - Storage.GetInt(key) >= days * 24 * 60 * 60;
        }
    }
}
