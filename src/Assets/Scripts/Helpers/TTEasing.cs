/*
 * Maps progress t, clamped to 0..1, onto an eased value in 0..1. Every type gives 0 at t = 0 and 1
 * at t = 1.
 */
using UnityEngine;

public static class TTEasing
{
	public enum Type
	{
		Linear,
		Quadratic,
		Sine,
	}

	public static float EaseIn(float t, Type type)
	{
		t = Mathf.Clamp01(t);

		switch (type)
		{
			case Type.Quadratic:
				return t * t;

			case Type.Sine:
				return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);

			case Type.Linear:
			default:
				return t;
		}
	}

	public static float EaseInOut(float t, Type type)
	{
		t = Mathf.Clamp01(t);

		switch (type)
		{
			case Type.Quadratic:
				// At t = 0.5 both halves give 0.5, so the curve has no jump.
				if (t < 0.5f)
				{
					return 2f * t * t;
				}
				float u = -2f * t + 2f;
				return 1f - u * u * 0.5f;

			case Type.Sine:
				return -(Mathf.Cos(Mathf.PI * t) - 1f) * 0.5f;

			case Type.Linear:
			default:
				return t;
		}
	}
}
