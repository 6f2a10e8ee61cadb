// Stand-in for UnityEngine.GeometryUtility (Unity 5.x): camera frustum planes and the plane/AABB test.
namespace UnityEngine
{
	public static class GeometryUtility
	{
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Transform t = camera.transform;
			Vector3 pos = t.position;
			Quaternion rot = t.rotation;
			Vector3 f = rot * Vector3.forward;
			Vector3 u = rot * Vector3.up;
			Vector3 r = rot * Vector3.right;
			// Perspective only: orthographic cameras get wrong planes here, unlike Unity, which
			// builds them from the projection matrix.
			float tanV = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
			float tanH = tanV * camera.aspect;
			Vector3 leftEdge = f - r * tanH;
			Vector3 rightEdge = f + r * tanH;
			Vector3 bottomEdge = f - u * tanV;
			Vector3 topEdge = f + u * tanV;
			Plane[] planes = new Plane[6];
			planes[0] = new Plane(Vector3.Cross(u, leftEdge), pos);
			planes[1] = new Plane(Vector3.Cross(rightEdge, u), pos);
			planes[2] = new Plane(Vector3.Cross(bottomEdge, r), pos);
			planes[3] = new Plane(Vector3.Cross(r, topEdge), pos);
			planes[4] = new Plane(f, pos + f * camera.nearClipPlane);
			planes[5] = new Plane(-f, pos + f * camera.farClipPlane);
			return planes;
		}

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center;
			Vector3 e = bounds.extents;
			for (int i = 0; i < planes.Length; i++)
			{
				Vector3 n = planes[i].normal;
				float reach = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
				if (Vector3.Dot(n, c) + planes[i].distance + reach < 0f)
					return false;
			}
			return true;
		}
	}
}
