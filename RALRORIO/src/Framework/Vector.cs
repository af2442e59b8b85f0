/*
 * Plain float vector structs with public fields. Vector3 offers methods that return a value and
 * ref/out forms that write into a result variable, along with exact componentwise equality.
 */
using System;

namespace RALRORIO.Framework {
public struct Vector2 {
	public float X;
	public float Y;
};

public struct Vector3 {
	public float X;
	public float Y;
	public float Z;

	public static readonly Vector3 Zero = new Vector3(0, 0, 0);

	public Vector3(float x, float y, float z) {
		X = x;
		Y = y;
		Z = z;
	}

	public float Length() {
		return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
	}

	/// <summary>
	/// Scales the vector to length 1.
	/// </summary>
	public void Normalize() {
		// A zero vector has length 0, so each component becomes 0/0, which is NaN.
		float length = Length();
		X /= length;
		Y /= length;
		Z /= length;
	}

	public static float Dot(Vector3 a, Vector3 b) {
		return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
	}

	public static void Dot(ref Vector3 a, ref Vector3 b, out float result) {
		result = Dot(a, b);
	}

	public static void Cross(ref Vector3 a, ref Vector3 b, out Vector3 result) {
		// For example, (1,0,0) crossed with (0,1,0) gives (0·0−0·1, 0·0−1·0, 1·1−0·0) = (0,0,1).
		result = new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
	}

	public static void Add(ref Vector3 a, ref Vector3 b, out Vector3 result) {
		result = new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
	}

	public static void Subtract(ref Vector3 a, ref Vector3 b, out Vector3 result) {
		result = new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
	}

	public static void Multiply(ref Vector3 a, float scale, out Vector3 result) {
		result = new Vector3(a.X * scale, a.Y * scale, a.Z * scale);
	}

	public static bool operator ==(Vector3 a, Vector3 b) {
		// The comparison is exact, so a vector holding NaN is not equal to itself, and Equals
		// inherits that.
		return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
	}

	public static bool operator !=(Vector3 a, Vector3 b) {
		return !(a == b);
	}

	public override bool Equals(object obj) {
		return obj is Vector3 && this == (Vector3)obj;
	}

	public override int GetHashCode() {
		// XOR ignores the order of the components, so (1,2,3) and (3,2,1) get the same hash.
		return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
	}
};

public struct Vector4 {
	public float X;
	public float Y;
	public float Z;
	public float W;

	public Vector4(float x, float y, float z, float w) {
		X = x;
		Y = y;
		Z = z;
		W = w;
	}

	public static float Dot(Vector4 a, Vector4 b) {
		return a.X * b.X + a.Y * b.Y + a.Z * b.Z + a.W * b.W;
	}
};

}
