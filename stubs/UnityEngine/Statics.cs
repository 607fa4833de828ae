// Stands in for UnityEngine's static services: Mathf, Random, Time, Screen, Debug, Application,
// Input and KeyCode. Time, Random, Input and Application are driven by StandIn.Engine.
using System;
using StandIn;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }

        public static int Abs(int value) { return Math.Abs(value); }

        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

        // Math.Round: halves go to the even neighbour, as in Unity.
        public static int RoundToInt(float f) { return (int)Math.Round(f); }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }
    }

    public static class Random
    {
        internal static System.Random rng = new System.Random();

        // max exclusive; when max <= min, min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            return minInclusive < maxExclusive ? rng.Next(minInclusive, maxExclusive) : minInclusive;
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            // NextDouble never reaches 1, so max never comes back, while Unity's float Range can
            // return max.
            return minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
        }

        public static float value { get { return (float)rng.NextDouble(); } }
    }

    public static class Time
    {
        public static float deltaTime { get { return Engine.DeltaTime; } }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed and writable here. Unity reports the real screen size, read-only.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + (message == null ? "Null" : message.ToString()));
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + (message == null ? "Null" : message.ToString()));
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.QuitRequested = true;
            Debug.Log("Application.Quit");
        }

        public static void OpenURL(string url)
        {
            // This only logs, while Unity opens the URL.
            Debug.Log("Application.OpenURL " + url);
        }
    }

    public static class Input
    {
        // Host-settable (Unity's is read-only).
        public static Vector3 mousePosition;

        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return Engine.mouseDown.Contains(button);
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        A = 97,
        C = 99,
        D = 100,
        E = 101,
        P = 112,
        Q = 113,
        S = 115,
        W = 119,
        Z = 122
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
