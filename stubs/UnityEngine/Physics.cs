// Stand-in for UnityEngine's physics (Unity 5.x): colliders' world bounds, rays against them, trigger contacts, CharacterController.Move, a simple Rigidbody.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		Acceleration = 5
	}

	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Collide = 2
	}

	[Flags]
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Below = 4
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeAll = 126
	}

	public struct RaycastHit
	{
		internal Collider _collider;

		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return _collider; } }
		public Rigidbody rigidbody { get { return _collider != null ? _collider.attachedRigidbody : null; } }

		public Transform transform
		{
			get
			{
				Rigidbody body = rigidbody;
				if (body != null)
					return body.transform;
				return _collider != null ? _collider.transform : null;
			}
		}
	}

	public class Collider : Component
	{
		bool m_Enabled = true;
		bool _isTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return _isTrigger; } set { _isTrigger = value; } }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal bool isLive { get { return this && m_Enabled && gameObject.activeInHierarchy; } }

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			return bounds.ClosestPoint(position);
		}

		internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 half = size * 0.5f;
			Bounds b = new Bounds(t.TransformPoint(center - half), Vector3.zero);
			for (int i = 1; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
				b.Encapsulate(t.TransformPoint(center + corner));
			}
			return b;
		}

		internal static float MaxAbs(float a, float b)
		{
			return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b));
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 _center = Vector3.zero;
		Vector3 _size = Vector3.one;

		public Vector3 center { get { return _center; } set { _center = value; } }
		public Vector3 size { get { return _size; } set { _size = value; } }

		public override Bounds bounds { get { return BoxBounds(transform, _center, _size); } }
	}

	public class SphereCollider : Collider
	{
		Vector3 _center = Vector3.zero;
		float _radius = 0.5f;

		public float radius { get { return _radius; } set { _radius = value; } }

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = Mathf.Abs(_radius) * Mathf.Max(MaxAbs(s.x, s.y), Mathf.Abs(s.z));
				return new Bounds(transform.TransformPoint(_center), new Vector3(r, r, r) * 2f);
			}
		}
	}

	public class CharacterController : Collider
	{
		Vector3 _center = Vector3.zero;
		float _height = 2f;
		float _radius = 0.5f;
		bool _isGrounded;

		public bool isGrounded { get { return _isGrounded; } }

		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = Mathf.Abs(_radius) * MaxAbs(s.x, s.z);
				float halfHeight = Mathf.Max(Mathf.Abs(_height) * 0.5f * Mathf.Abs(s.y), r);
				return new Bounds(transform.TransformPoint(_center), new Vector3(r, halfHeight, r) * 2f);
			}
		}

		/// <summary>
		/// Unlike Unity's controller, which sweeps its capsule and slides along what it meets, this
		/// stub moves first and tests only box bounds afterwards. It lifts the body onto the
		/// highest collider it started above. On any new side overlap, it cancels the whole
		/// horizontal motion instead of sliding.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			Transform t = transform;
			Vector3 start = t.position;
			Bounds before = bounds;
			t.position = start + motion;
			CollisionFlags flags = CollisionFlags.None;
			List<Collider> others = new List<Collider>();
			foreach (Collider c in Host.All<Collider>())
			{
				if (c != this && !c.isTrigger && c.isLive && c.gameObject != gameObject)
					others.Add(c);
			}

			bool grounded = false;
			float standTop = float.NegativeInfinity;
			Bounds moved = bounds;
			foreach (Collider c in others)
			{
				Bounds cb = c.bounds;
				if (Physics.Overlaps(moved, cb) && before.min.y >= cb.max.y - 0.001f && cb.max.y > standTop)
				{
					standTop = cb.max.y;
					grounded = true;
				}
			}
			if (grounded)
			{
				t.position += new Vector3(0f, standTop - moved.min.y, 0f);
				flags |= CollisionFlags.Below;
			}

			moved = bounds;
			foreach (Collider c in others)
			{
				Bounds cb = c.bounds;
				if (Physics.Overlaps(moved, cb) && !Physics.Overlaps(before, cb))
				{
					t.position -= new Vector3(motion.x, 0f, motion.z);
					flags |= CollisionFlags.Sides;
					break;
				}
			}

			_isGrounded = grounded;
			return flags;
		}
	}

	public class Rigidbody : Component
	{
		float _mass = 1f;
		bool _useGravity = true;
		bool _isKinematic;
		Vector3 _velocity;
		Vector3 _angularVelocity;
		RigidbodyConstraints _constraints;

		public bool useGravity { get { return _useGravity; } set { _useGravity = value; } }
		public bool isKinematic { get { return _isKinematic; } set { _isKinematic = value; } }
		public Vector3 angularVelocity { get { return _angularVelocity; } set { _angularVelocity = value; } }
		public RigidbodyConstraints constraints { get { return _constraints; } set { _constraints = value; } }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (!_isKinematic)
				_velocity += Change(force, mode);
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (!_isKinematic)
				_angularVelocity += Change(torque, mode);
		}

		Vector3 Change(Vector3 amount, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return amount / _mass * Time.fixedDeltaTime;
				case ForceMode.Impulse: return amount / _mass;
				case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
				default: return amount;
			}
		}

		/// <summary>
		/// Only gravity and velocity are integrated here. Unlike in Unity, bodies never collide
		/// with colliders, and angularVelocity never turns the transform.
		/// </summary>
		internal void Simulate(float dt)
		{
			if (_isKinematic)
				return;
			if (_useGravity)
				_velocity += Physics.gravity * dt;
			if ((_constraints & RigidbodyConstraints.FreezePositionX) != 0)
				_velocity.x = 0f;
			if ((_constraints & RigidbodyConstraints.FreezePositionY) != 0)
				_velocity.y = 0f;
			if ((_constraints & RigidbodyConstraints.FreezePositionZ) != 0)
				_velocity.z = 0f;
			transform.position += _velocity * dt;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);

		struct Contact
		{
			public Collider a;
			public Collider b;
		}

		static List<Contact> _contacts = new List<Contact>();

		public static Vector3 gravity { get; set; } = DefaultGravity;
		public static bool queriesHitTriggers { get; set; } = true;

		internal static void ResetWorld()
		{
			_contacts = new List<Contact>();
			gravity = DefaultGravity;
			queriesHitTriggers = true;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(origin, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			Vector3 dir = end - start;
			return Cast(start, dir, out hitInfo, dir.magnitude, layerMask, queryTriggerInteraction);
		}

		/// <summary>
		/// Each collider is hit at its axis-aligned bounds, so a sphere or a rotated box is hit at
		/// its bounding box rather than at its real shape as in Unity.
		/// </summary>
		static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction query)
		{
			hitInfo = new RaycastHit();
			float length = direction.magnitude;
			if (length < 1e-12f)
				return false;
			Ray ray = new Ray(origin, direction);
			Vector3 dir = ray.direction;
			bool hitTriggers = query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			bool found = false;
			float best = float.PositiveInfinity;
			foreach (Collider c in Host.All<Collider>())
			{
				if (!c.isLive || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !hitTriggers))
					continue;
				float distance;
				Vector3 normal;
				if (!RayBox(c.bounds, ray, out distance, out normal) || distance > maxDistance || distance >= best)
					continue;
				best = distance;
				found = true;
				hitInfo._collider = c;
				hitInfo.distance = distance;
				hitInfo.point = origin + dir * distance;
				hitInfo.normal = normal;
			}
			return found;
		}

		static bool RayBox(Bounds b, Ray ray, out float distance, out Vector3 normal)
		{
			normal = Vector3.zero;
			int enterAxis;
			if (b.Contains(ray.origin) || !b.IntersectRay(ray, out distance, out enterAxis) || enterAxis < 0 || distance < 0f)
			{
				distance = 0f;
				return false;
			}
			normal[enterAxis] = ray.direction[enterAxis] > 0f ? -1f : 1f;
			return true;
		}

		internal static bool Overlaps(Bounds a, Bounds b)
		{
			const float eps = 0.0001f;
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x < bmax.x - eps && amax.x > bmin.x + eps
				&& amin.y < bmax.y - eps && amax.y > bmin.y + eps
				&& amin.z < bmax.z - eps && amax.z > bmin.z + eps;
		}

		/// <summary>
		/// Only pairs with a trigger produce messages here. Unity also sends OnCollisionEnter,
		/// OnCollisionStay and OnCollisionExit for solid pairs, which this stub never sends.
		/// </summary>
		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			foreach (Rigidbody body in Host.All<Rigidbody>())
			{
				if (body && body.gameObject.activeInHierarchy)
					body.Simulate(dt);
			}

			List<Collider> live = new List<Collider>();
			foreach (Collider c in Host.All<Collider>())
			{
				if (c.isLive)
					live.Add(c);
			}
			List<Contact> now = new List<Contact>();
			for (int i = 0; i < live.Count; i++)
			{
				Collider a = live[i];
				Bounds ab = a.bounds;
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider b = live[j];
					if (!a.isTrigger && !b.isTrigger)
						continue;
					if (a.gameObject == b.gameObject || !(IsMoving(a) || IsMoving(b)))
						continue;
					Rigidbody ar = a.attachedRigidbody;
					if (ar != null && ar == b.attachedRigidbody)
						continue;
					if (ab.Intersects(b.bounds))
						now.Add(new Contact { a = a, b = b });
				}
			}

			List<Contact> previous = _contacts;
			_contacts = now;
			foreach (Contact c in previous)
			{
				if (!Contains(now, c))
					SendPair(c, "OnTriggerExit");
			}
			foreach (Contact c in now)
				SendPair(c, Contains(previous, c) ? "OnTriggerStay" : "OnTriggerEnter");
		}

		static bool IsMoving(Collider c)
		{
			return c is CharacterController || c.GetComponentInParent<Rigidbody>() != null || c.GetComponentInParent<CharacterController>() != null;
		}

		static bool Contains(List<Contact> list, Contact contact)
		{
			foreach (Contact c in list)
			{
				if (ReferenceEquals(c.a, contact.a) && ReferenceEquals(c.b, contact.b))
					return true;
			}
			return false;
		}

		static void SendPair(Contact c, string message)
		{
			Send(c.a, message, c.b);
			Send(c.b, message, c.a);
		}

		static void Send(Collider to, string message, Collider other)
		{
			if (!to || !to.gameObject.activeInHierarchy)
				return;
			foreach (MonoBehaviour m in to.gameObject.GetComponents<MonoBehaviour>())
			{
				if (m && m.enabled && m.gameObject.activeInHierarchy)
					Host.Send(m, message, other);
			}
		}
	}
}
