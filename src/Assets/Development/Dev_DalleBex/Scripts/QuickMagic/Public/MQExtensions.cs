/*
 * Adds a GameObject extension that finds the first MQStateVisibility on the object or its children
 * and sets its visibility, throwing when none exists.
 */
using UnityEngine;
using System;

public static class MQExtensions {

	public static void SetObjectVisibility(this GameObject obj, bool visible) {
		MQStateVisibility ms = obj.GetComponentInChildren<MQStateVisibility>();
		if (ms == null) {
			throw new Exception("SetObjectVisibility: Unable to find a MQStateVisibility for GameObject "+obj);
		}

		Debug.LogWarning("SetObjectVisibility extension may be slow. Recommend using cached MQStateVisibility component.");
		ms.SetVisible(visible);
	}
}
