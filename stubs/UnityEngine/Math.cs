// Stands in for the Unity engine: vectors, rotations about z, Mathf and Random.
using System;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z = 0)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 zero => default;
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => (float)Math.Sqrt(sqrMagnitude);
		public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object o) => o is Vector3 v && this == v;
		public override int GetHashCode() => (x, y, z).GetHashCode();
		public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 right => new Vector2(1, 0);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

		/// <summary>Degrees from one to the other, counter-clockwise positive.</summary>
		public static float SignedAngle(Vector2 from, Vector2 to) =>
			(float)(Math.Atan2(from.x * to.y - from.y * to.x, from.x * to.x + from.y * to.y) * 180 / Math.PI);
	}

	/// <summary>A rotation about z alone, which is all that the game asks for.</summary>
	public struct Quaternion
	{
		private float _z;

		public static Quaternion identity => default;
		public static Quaternion Euler(float x, float y, float z) => new Quaternion { _z = (z % 360 + 360) % 360 };
		public static Quaternion Inverse(Quaternion q) => Euler(0, 0, -q._z);
		public Vector3 eulerAngles => new Vector3(0, 0, _z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			double r = q._z * Math.PI / 180, c = Math.Cos(r), s = Math.Sin(r);
			return new Vector3((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
		}
	}

	public static class Mathf
	{
		public static float Min(float a, float b) => Math.Min(a, b);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static float Sin(float f) => (float)Math.Sin(f);
	}

	public static class Random
	{
		private static readonly System.Random _random = new System.Random();

		public static float value => (float)_random.NextDouble();
		public static int Range(int minInclusive, int maxExclusive) => _random.Next(minInclusive, maxExclusive);

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do
					v = new Vector3(value * 2 - 1, value * 2 - 1, value * 2 - 1);
				while (v.sqrMagnitude > 1);
				return v;
			}
		}
	}
}
