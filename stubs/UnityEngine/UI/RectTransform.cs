// Stand-in for UnityEngine.RectTransform: the UI transform, with anchors, pivot and size laid out against the parent RectTransform's rect.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
		Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
		Vector2 _sizeDelta = new Vector2(100f, 100f);
		Vector2 _pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin
		{
			get { return _anchorMin; }
			set { Vector2 p = anchoredPosition; _anchorMin = value; anchoredPosition = p; }
		}

		public Vector2 anchorMax
		{
			get { return _anchorMax; }
			set { Vector2 p = anchoredPosition; _anchorMax = value; anchoredPosition = p; }
		}

		public Vector2 pivot
		{
			get { return _pivot; }
			set { Vector2 p = anchoredPosition; _pivot = value; anchoredPosition = p; }
		}

		// the pivot's place relative to the point its anchors give it in the parent's rect
		public Vector2 anchoredPosition
		{
			get
			{
				Vector2 r = AnchorReference();
				Vector3 lp = localPosition;
				return new Vector2(lp.x - r.x, lp.y - r.y);
			}
			set
			{
				Vector2 r = AnchorReference();
				Vector3 lp = localPosition;
				localPosition = new Vector3(r.x + value.x, r.y + value.y, lp.z);
			}
		}

		// in local space, around the pivot; stretched anchors add that share of the parent's size
		public Rect rect
		{
			get
			{
				Vector2 parentSize = ParentSize();
				float w = _sizeDelta.x + parentSize.x * (_anchorMax.x - _anchorMin.x);
				float h = _sizeDelta.y + parentSize.y * (_anchorMax.y - _anchorMin.y);
				return new Rect(-_pivot.x * w, -_pivot.y * h, w, h);
			}
		}

		Vector2 ParentSize()
		{
			RectTransform p = parent as RectTransform;
			if (p == null) return new Vector2(0f, 0f);
			Rect r = p.rect;
			return new Vector2(r.width, r.height);
		}

		Vector2 AnchorReference()
		{
			RectTransform p = parent as RectTransform;
			if (p == null) return new Vector2(0f, 0f);
			Rect r = p.rect;
			float ax = _anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x;
			float ay = _anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y;
			return new Vector2(r.x + r.width * ax, r.y + r.height * ay);
		}
	}
}
