// Stand-in for UnityEngine.Plane (Unity 5.x): plane as normal and distance (dot(normal, p) + distance = 0).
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

		public Vector3 normal { get { return _normal; } set { _normal = value; } }
		public float distance { get { return _distance; } set { _distance = value; } }
	}
}
