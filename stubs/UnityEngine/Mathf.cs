// Stand-in for the Unity engine (UnityEngine): Mathf and Random.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();

        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        // max is exclusive, as in the engine.
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }
}
