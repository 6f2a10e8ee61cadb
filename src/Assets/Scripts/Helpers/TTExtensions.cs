using System.Collections;
using UnityEngine;

public static class TTExtensions
{
	// Yes: stops previous and starts routine now. No: routine runs once previous has finished.
	public static Coroutine StartCoroutineAfterNext(this MonoBehaviour behaviour, IEnumerator routine, Coroutine previous, InterruptCoroutine interrupt = InterruptCoroutine.No)
	{
		if (interrupt == InterruptCoroutine.Yes)
		{
			if (previous != null)
			{
				behaviour.StopCoroutine(previous);
			}
			return behaviour.StartCoroutine(routine);
		}

		return behaviour.StartCoroutine(RunAfter(previous, routine));
	}

	static IEnumerator RunAfter(Coroutine previous, IEnumerator routine)
	{
		if (previous != null)
		{
			yield return previous;
		}

		while (routine.MoveNext())
		{
			yield return routine.Current;
		}
	}

	// Depth-first search of the descendants (inactive ones too), not the object itself
	public static Transform FindChildWithName(this Transform transform, string name)
	{
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (child.name == name)
			{
				return child;
			}

			Transform found = child.FindChildWithName(name);
			if (found != null)
			{
				return found;
			}
		}

		return null;
	}

	public static GameObject FindChildWithName(this GameObject gameObject, string name)
	{
		Transform found = gameObject.transform.FindChildWithName(name);
		return found != null ? found.gameObject : null;
	}

	// World bounds of the object's renderer (and its children's); zero size at the object's position when there is none
	public static Bounds GetRenderBounds(this Transform transform, bool includeChildren = false)
	{
		Renderer[] renderers = includeChildren
			? transform.GetComponentsInChildren<Renderer>()
			: transform.GetComponents<Renderer>();

		bool found = false;
		Bounds bounds = new Bounds(transform.position, Vector3.zero);
		for (int i = 0; i < renderers.Length; ++i)
		{
			if (!found)
			{
				bounds = renderers[i].bounds;
				found = true;
			}
			else
			{
				bounds.Encapsulate(renderers[i].bounds);
			}
		}

		return bounds;
	}

	public static Bounds GetRenderBoundsAndChildren(this Transform transform)
	{
		return transform.GetRenderBounds(true);
	}

	// World bounds of the object's enabled colliders (and its children's); zero size at the object's position when there is none
	public static Bounds GetColliderBounds(this Transform transform, bool includeChildren = false, bool includeTriggers = false)
	{
		Collider[] colliders = includeChildren
			? transform.GetComponentsInChildren<Collider>()
			: transform.GetComponents<Collider>();

		bool found = false;
		Bounds bounds = new Bounds(transform.position, Vector3.zero);
		for (int i = 0; i < colliders.Length; ++i)
		{
			Collider collider = colliders[i];
			if (!collider.enabled || (collider.isTrigger && !includeTriggers))
			{
				continue;
			}

			if (!found)
			{
				bounds = collider.bounds;
				found = true;
			}
			else
			{
				bounds.Encapsulate(collider.bounds);
			}
		}

		return bounds;
	}

	public static Vector3[] GetCorners(this Bounds bounds)
	{
		Vector3 min = bounds.min;
		Vector3 max = bounds.max;

		return new Vector3[]
		{
			new Vector3(min.x, min.y, min.z),
			new Vector3(max.x, min.y, min.z),
			new Vector3(min.x, max.y, min.z),
			new Vector3(max.x, max.y, min.z),
			new Vector3(min.x, min.y, max.z),
			new Vector3(max.x, min.y, max.z),
			new Vector3(min.x, max.y, max.z),
			new Vector3(max.x, max.y, max.z),
		};
	}

	public static void SetLayer(this GameObject gameObject, int layer, bool includeChildren = false)
	{
		gameObject.layer = layer;

		if (includeChildren)
		{
			Transform transform = gameObject.transform;
			for (int i = 0; i < transform.childCount; ++i)
			{
				transform.GetChild(i).gameObject.SetLayer(layer, true);
			}
		}
	}

	// Fits the box to world bounds, taking the object's position and scale into account (not its rotation)
	public static void SetBounds(this BoxCollider box, Bounds worldBounds)
	{
		Transform transform = box.transform;
		Vector3 scale = transform.lossyScale;
		Vector3 size = worldBounds.size;

		box.center = transform.InverseTransformPoint(worldBounds.center);
		box.size = new Vector3(
			scale.x != 0f ? size.x / Mathf.Abs(scale.x) : 0f,
			scale.y != 0f ? size.y / Mathf.Abs(scale.y) : 0f,
			scale.z != 0f ? size.z / Mathf.Abs(scale.z) : 0f);
	}

	public static bool Approximately(this float a, float b, float tolerance)
	{
		return TTApproximately.Approximately(a, b, tolerance);
	}
}
