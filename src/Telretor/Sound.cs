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

        /// <summary>
        /// Kept as 1 while the player has vibration turned off.
        /// </summary>
        private const string Off = "states.vibration";

        public static void ChangeState()
        {
            Storage.SetInt(Off, Storage.GetBool(Off) ? 0 : 1);
            Storage.Save();
        }

        public static void Vibrate(Style style)
        {
            if (!Storage.GetBool(Off))
            {
                Handheld.Vibrate();
            }
        }
    }
}
