// Stand-in for UnityEngine.UI.Selectable: a UI element the EventSystem can select, with its navigation to the neighbours.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		static readonly List<Selectable> sEnabled = new List<Selectable>();

		Navigation _navigation = Navigation.defaultNavigation;
		bool _interactable = true;

		public Navigation navigation { get { return _navigation; } set { _navigation = value; } }

		public virtual bool IsInteractable() { return _interactable; }

		protected override void OnEnable()
		{
			base.OnEnable();
			sEnabled.Add(this);
		}

		protected override void OnDisable()
		{
			sEnabled.Remove(this);
			base.OnDisable();
		}

		public virtual Selectable FindSelectableOnUp() { return FindOn(_navigation.selectOnUp, Navigation.Mode.Vertical, Vector3.up); }
		public virtual Selectable FindSelectableOnDown() { return FindOn(_navigation.selectOnDown, Navigation.Mode.Vertical, Vector3.down); }
		public virtual Selectable FindSelectableOnLeft() { return FindOn(_navigation.selectOnLeft, Navigation.Mode.Horizontal, Vector3.left); }
		public virtual Selectable FindSelectableOnRight() { return FindOn(_navigation.selectOnRight, Navigation.Mode.Horizontal, Vector3.right); }

		Selectable FindOn(Selectable explicitTarget, Navigation.Mode axis, Vector3 localDirection)
		{
			if (_navigation.mode == Navigation.Mode.Explicit) return explicitTarget;
			if ((_navigation.mode & axis) == 0) return null;
			return FindSelectable(transform.rotation * localDirection);
		}

		// the enabled, interactable, navigable Selectable that lies most nearly and most closely that way
		Selectable FindSelectable(Vector3 direction)
		{
			// This measures from pivot to pivot, while Unity measures from this rect's edge facing
			// that way to the other rect's centre.
			Vector3 from = transform.position;
			Selectable best = null;
			float bestScore = 0f;
			sEnabled.RemoveAll(s => s == null);
			foreach (Selectable s in sEnabled)
			{
				if (s == this || !s.IsInteractable() || s._navigation.mode == Navigation.Mode.None) continue;
				Vector3 to = s.transform.position;
				float vx = to.x - from.x, vy = to.y - from.y, vz = to.z - from.z;
				float dot = direction.x * vx + direction.y * vy + direction.z * vz;
				if (dot <= 0f) continue;
				float score = dot / (vx * vx + vy * vy + vz * vz);
				if (score > bestScore)
				{
					bestScore = score;
					best = s;
				}
			}
			return best;
		}
	}
}
