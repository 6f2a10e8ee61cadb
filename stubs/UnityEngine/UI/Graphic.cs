// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: a UI element's colour (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		Color _color = new Color(1f, 1f, 1f, 1f);

		public virtual Color color { get { return _color; } set { _color = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
