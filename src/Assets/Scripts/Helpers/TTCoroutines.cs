using System.Collections;
using UnityEngine;

public static class TTCoroutines
{
	public delegate void callbackOnCompletion();

	// Moves the transform from where it is now to target over duration seconds (scaled time), eased in and out
	public static IEnumerator MoveObject(Transform transform, Vector3 target, float duration, bool local = false, callbackOnCompletion callback = null)
	{
		Vector3 start = local ? transform.localPosition : transform.position;

		for (float time = 0f; time < duration; time += Time.deltaTime)
		{
			if (!transform)
			{
				yield break;
			}

			Vector3 position = Vector3.Lerp(start, target, TTEasing.EaseInOut(time / duration, TTEasing.Type.Sine));
			if (local)
			{
				transform.localPosition = position;
			}
			else
			{
				transform.position = position;
			}

			yield return null;
		}

		if (!transform)
		{
			yield break;
		}

		if (local)
		{
			transform.localPosition = target;
		}
		else
		{
			transform.position = target;
		}

		if (callback != null)
		{
			callback();
		}
	}

	// Turns the transform from its current rotation to the euler angles targetRotation over duration seconds (scaled time)
	public static IEnumerator RotateObjectToTargetRotation(Transform transform, Vector3 targetRotation, float duration, bool local = false, callbackOnCompletion callback = null)
	{
		Quaternion start = local ? transform.localRotation : transform.rotation;
		Quaternion target = Quaternion.Euler(targetRotation);

		for (float time = 0f; time < duration; time += Time.deltaTime)
		{
			if (!transform)
			{
				yield break;
			}

			Quaternion rotation = Quaternion.Slerp(start, target, TTEasing.EaseInOut(time / duration, TTEasing.Type.Sine));
			if (local)
			{
				transform.localRotation = rotation;
			}
			else
			{
				transform.rotation = rotation;
			}

			yield return null;
		}

		if (!transform)
		{
			yield break;
		}

		if (local)
		{
			transform.localRotation = target;
		}
		else
		{
			transform.rotation = target;
		}

		if (callback != null)
		{
			callback();
		}
	}

	// Hands setter the value going linearly from from to to over duration seconds (scaled time), once a frame
	public static IEnumerator LerpOverTime(System.Action<float> setter, float from, float to, float duration)
	{
		for (float time = 0f; time < duration; time += Time.deltaTime)
		{
			setter(Mathf.Lerp(from, to, time / duration));
			yield return null;
		}

		setter(to);
	}
}
