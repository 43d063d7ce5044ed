namespace Telretor
{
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
}
