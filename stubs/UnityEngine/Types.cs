// Stand-in for the Unity engine, not the engine itself: the value types and maths that the game's
// scripts call, with the engine's behaviour for each.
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

		public static float Distance(Vector2 a, Vector2 b)
		{
			return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
		}

		/// <summary>
		/// Moves at most maxDistanceDelta along the line to target, never past it.
		/// </summary>
		public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
		{
			float distance = Distance(current, target);
			if (distance <= maxDistanceDelta || distance == 0f) return target;
			float ratio = maxDistanceDelta / distance;
			return new Vector2(current.x + (target.x - current.x) * ratio, current.y + (target.y - current.y) * ratio);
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

	/// <summary>
	/// Kept as its Euler angles, each read back within 0..360 as the engine gives them.
	/// </summary>
	public struct Quaternion
	{
		private Vector3 angles;

		public static Quaternion identity { get { return new Quaternion(); } }
		public Vector3 eulerAngles { get { return angles; } }

		public static Quaternion Euler(float x, float y, float z)
		{
			Quaternion rotation = new Quaternion();
			rotation.angles = new Vector3(wrapAngle(x), wrapAngle(y), wrapAngle(z));
			return rotation;
		}

		private static float wrapAngle(float angle)
		{
			angle %= 360f;
			return (angle < 0f) ? angle + 360f : angle;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color yellow { get { return new Color(1f, 1f, 0f, 1f); } }
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		public const float Rad2Deg = (float)(180.0 / Math.PI);

		public static float Sin(float radian) { return (float)Math.Sin(radian); }
		public static float Cos(float radian) { return (float)Math.Cos(radian); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Abs(float value) { return Math.Abs(value); }
		public static int FloorToInt(float value) { return (int)Math.Floor(value); }
		public static int Clamp(int value, int min, int max) { return Math.Min(Math.Max(value, min), max); }
	}

	public static class Random
	{
		private static System.Random generator = new System.Random();

		public static void InitState(int seed)
		{
			generator = new System.Random(seed);
		}

		/// <summary>
		/// Both ends can come out.
		/// </summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * (float)(generator.Next() / (double)(int.MaxValue - 1));
		}

		/// <summary>
		/// The upper end is left out; min comes back when max &lt;= min.
		/// </summary>
		public static int Range(int min, int max)
		{
			return (max <= min) ? min : generator.Next(min, max);
		}
	}
}
