using UnityEngine;

namespace Telretor
{
    /// <summary>
    /// Plays sounds unless the player turned them off; the choice is kept in storage.
    /// </summary>
    public static class Sound
    {
        public enum State
        {
            ENABLED,
            DISABLED
        }

        public static State state
        {
            get { return (State)Storage.GetInt("states.sound"); }
        }

        public static void ChangeState()
        {
            Storage.SetInt("states.sound", (int)(state == State.ENABLED ? State.DISABLED : State.ENABLED));
            Storage.Save();
        }

        public static void Play(AudioSource source, double volume = 1, double pitch = 1)
        {
            if (state == State.ENABLED)
            {
                source.volume = (float)volume;
                source.pitch = (float)pitch;
                source.Play();
            }
        }
    }

    /// <summary>
    /// Vibrates the device unless the player turned it off; the choice is kept in storage. The
    /// device has one kind of vibration, whatever the style.
    /// </summary>
    public static class Vibration
    {
        public enum Style
        {
            LITTLE,
            HIGH
        }

        public enum State
        {
            ENABLED,
            DISABLED
        }

        public static State state
        {
            get { return (State)Storage.GetInt("states.vibration"); }
        }

        public static void ChangeState()
        {
            Storage.SetInt("states.vibration", (int)(state == State.ENABLED ? State.DISABLED : State.ENABLED));
            Storage.Save();
        }

        public static void Vibrate(Style style)
        {
            if (state == State.ENABLED)
            {
                Handheld.Vibrate();
            }
        }
    }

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

    /// <summary>
    /// Maths for the game; random numbers come from the engine's generator, so a seed makes a run
    /// repeatable.
    /// </summary>
    public static class Math
    {
        /// <summary>
        /// Both ends included.
        /// </summary>
        public static int Random(int min, int max) => UnityEngine.Random.Range(min, max + 1);
        public static float Random(double min, double max) => UnityEngine.Random.Range((float)min, (float)max);
        public static bool Probably(double percent) => UnityEngine.Random.Range(0f, 100f) < percent;

        public static double Range(double value, double min, double max) => System.Math.Clamp(value, min, System.Math.Max(min, max));
        public static double Max(double a, double b) => System.Math.Max(a, b);
        public static double Abs(double value) => System.Math.Abs(value);

        public static double Sin(double angle) => System.Math.Sin(angle);
        public static double Cos(double angle) => System.Math.Cos(angle);
        public static double Atan2(double y, double x) => System.Math.Atan2(y, x);
        public static double Deg2Rad(double degrees) => degrees * System.Math.PI / 180;
        public static double Rad2Deg(double radians) => radians * 180 / System.Math.PI;
    }

    /// <summary>
    /// A pitch that climbs by a step with each sound, until it is reset.
    /// </summary>
    [System.Serializable]
    public class AudioState
    {
        private double pitch = 1;

        public void Reset()
        {
            pitch = 1;
        }

        public float Update(double step)
        {
            double value = pitch;
            pitch += step;
            return (float)value;
        }
    }
}
