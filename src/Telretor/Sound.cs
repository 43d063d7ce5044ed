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
}
