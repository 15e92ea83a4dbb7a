// Stand-in for the Unity engine's math types: only the members the scripts call.
namespace UnityEngine
{
	/// <summary>
	/// Equality here is exact, unlike Unity's Vector2, whose == allows a tiny tolerance.
	/// </summary>
	public record struct Vector2(float x, float y)
	{
		public static Vector2 zero => default;
		public float sqrMagnitude => x * x + y * y;
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, float f) => new Vector2(a.x * f, a.y * f);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public record struct Vector3(float x, float y, float z)
	{
		public static Vector3 zero => default;
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
	}

	public record struct Vector4(float x, float y, float z, float w)
	{
		public static Vector4 zero => default;
	}

	public record struct Color(float r, float g, float b, float a)
	{
		public static Color white => new Color(1, 1, 1, 1);
	}

	public record struct Rect(float x, float y, float width, float height)
	{
		public float xMin => x;
		public float xMax => x + width;
		public float yMin => y;
		public float yMax => y + height;
	}

	// Translation only: the stand-in's transforms do not rotate or scale points.
	public record struct Matrix4x4(Vector3 translation)
	{
		public Vector3 MultiplyPoint3x4(Vector3 point) => point + translation;
	}

	public static class Mathf
	{
		public static int RoundToInt(float f) => (int)System.Math.Round(f);
	}

	public enum Space { World, Self }
}
