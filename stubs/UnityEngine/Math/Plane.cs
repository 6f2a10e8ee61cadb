// Stand-in for UnityEngine.Plane (Unity 5.x): plane as normal and distance (dot(normal, p) + distance = 0).
using System.Globalization;

namespace UnityEngine
{
	public struct Plane
	{
		Vector3 _normal;
		float _distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			_normal = inNormal.normalized;
			_distance = -Vector3.Dot(_normal, inPoint);
		}

		public Plane(Vector3 inNormal, float d)
		{
			_normal = inNormal.normalized;
			_distance = d;
		}

		public Vector3 normal { get { return _normal; } set { _normal = value; } }
		public float distance { get { return _distance; } set { _distance = value; } }

		public float GetDistanceToPoint(Vector3 point)
		{
			return Vector3.Dot(_normal, point) + _distance;
		}

		public bool GetSide(Vector3 point)
		{
			return GetDistanceToPoint(point) > 0f;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "(normal:{0}, distance:{1:F1})", _normal, _distance);
		}
	}
}
