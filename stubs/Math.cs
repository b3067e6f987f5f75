// Stand-in for the Unity engine's math types, written for this project: only what the game, the
// player and the tests call.
using System;
using N = System.Numerics;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x; this.y = y; this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x; this.y = y;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator *(Vector2 a, float f) { return new Vector2(a.x * f, a.y * f); }
	}

	public struct Quaternion
	{
		internal N.Quaternion q;

		public static Quaternion identity { get { return new Quaternion { q = N.Quaternion.Identity }; } }

		// Unity's order: about Z, then X, then Y, in degrees.
		public static Quaternion Euler(float x, float y, float z)
		{
			float r = (float)Math.PI / 180;
			return new Quaternion { q = N.Quaternion.CreateFromYawPitchRoll(y * r, x * r, z * r) };
		}

		public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

		public static Quaternion LookRotation(Vector3 f)
		{
			float d = 180 / (float)Math.PI;
			return Euler(-(float)Math.Atan2(f.y, Math.Sqrt(f.x * f.x + f.z * f.z)) * d, (float)Math.Atan2(f.x, f.z) * d, 0);
		}

		public static Quaternion Inverse(Quaternion a) { return new Quaternion { q = N.Quaternion.Inverse(a.q) }; }

		public Vector3 eulerAngles
		{
			get
			{
				float d = 180 / (float)Math.PI;
				float sx = Math.Clamp(2 * (q.W * q.X - q.Y * q.Z), -1, 1);
				float x = (float)Math.Asin(sx) * d;
				float y = (float)Math.Atan2(2 * (q.W * q.Y + q.X * q.Z), 1 - 2 * (q.X * q.X + q.Y * q.Y)) * d;
				float z = (float)Math.Atan2(2 * (q.W * q.Z + q.X * q.Y), 1 - 2 * (q.X * q.X + q.Z * q.Z)) * d;
				return new Vector3(Wrap(x), Wrap(y), Wrap(z));
			}
		}

		static float Wrap(float a)
		{
			a %= 360;
			return a < 0 ? a + 360 : a;
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion { q = N.Quaternion.Multiply(a.q, b.q) }; }

		public static Vector3 operator *(Quaternion a, Vector3 v)
		{
			N.Vector3 r = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), a.q);
			return new Vector3(r.X, r.Y, r.Z);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r; this.g = g; this.b = b; this.a = a;
		}

		public static Color Lerp(Color x, Color y, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
	}

	public struct Rect
	{
		public float width;
	}

	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Clamp01(float f) { return Math.Clamp(f, 0, 1); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
	}

	public static class Time
	{
		/// <summary>
		/// A fixed 1/60 second in this stub, unlike Unity, where it is the time the last frame
		/// took; so 60 frames always make one second here.
		/// </summary>
		public static float deltaTime = 1f / 60;
	}

	public static class Random
	{
		static System.Random rng = new System.Random();

		public static int Range(int min, int max) { return rng.Next(min, max); }
		/// <summary>
		/// The float range here never returns max, unlike Unity's, which can return max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}
}
