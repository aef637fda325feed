// Stands in for Unity, which is not rebuilt here: the value types, maths and plain components the
// game's scripts call. AudioSource writes what it plays on standard output, as the speaker's stand-in.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }
    }

    public static class Mathf
    {
        public static int Min(int a, int b)
        {
            return Math.Min(a, b);
        }

        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }
    }

    public static class Random
    {
        static System.Random source = new System.Random();

        /// <summary>
        /// NextSingle draws from 0 up to but not including 1, while Unity's Random.value can also
        /// return 1.
        /// </summary>
        public static float value { get { return source.NextSingle(); } }

        public static int Range(int min, int max)
        {
            return source.Next(min, max);
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color;
        public int sortingOrder;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Camera : Component
    {
        public float orthographicSize;
        public float aspect;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("sound " + clip.name);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}
