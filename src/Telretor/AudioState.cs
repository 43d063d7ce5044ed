namespace Telretor
{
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
