/*
 * Compares floats, vectors and quaternions within a tolerance. The bound is inclusive, so a
 * difference of exactly the tolerance counts as equal.
 */
using UnityEngine;

public static class TTApproximately
{
	const float kDefaultTolerance = 0.001f;

	public static bool Approximately(float a, float b, float tolerance)
	{
		return Mathf.Abs(a - b) <= tolerance;
	}

	// Component-wise: each axis within the tolerance
	public static bool Approximately(Vector3 a, Vector3 b)
	{
		return Approximately(a, b, kDefaultTolerance);
	}

	public static bool Approximately(Vector3 a, Vector3 b, float tolerance)
	{
		return Approximately(a.x, b.x, tolerance)
			&& Approximately(a.y, b.y, tolerance)
			&& Approximately(a.z, b.z, tolerance);
	}

	// Component-wise as well; q and -q describe the same rotation
	public static bool Approximately(Quaternion a, Quaternion b, float tolerance)
	{
		// For example, (0,0,0,1) and (0,0,0,-1) fail the first check but pass the second, because
		// w is then compared as 1 against 1.
		return ComponentsWithin(a, b, 1f, tolerance) || ComponentsWithin(a, b, -1f, tolerance);
	}

	static bool ComponentsWithin(Quaternion a, Quaternion b, float sign, float tolerance)
	{
		return Approximately(a.x, sign * b.x, tolerance)
			&& Approximately(a.y, sign * b.y, tolerance)
			&& Approximately(a.z, sign * b.z, tolerance)
			&& Approximately(a.w, sign * b.w, tolerance);
	}
}
