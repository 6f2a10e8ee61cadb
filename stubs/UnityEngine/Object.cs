// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform (the host runs their messages, see Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { HideAndDontSave = 61 }

	public class Object
	{
		static int sNextId = 1;
		readonly int _id = sNextId++;
		string _name = "";
		internal bool m_Destroyed;

		public string name { get { return NameOf(); } set { SetName(value); } }
		internal virtual string NameOf() { return _name; }
		internal virtual void SetName(string value) { _name = value ?? ""; }
		public HideFlags hideFlags { get; set; }
		public override int GetHashCode() { return _id; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_Destroyed); }
		/// <summary>
		/// The short type name is used here, as "Cube (GameObject)"; Unity prints the
		/// namespace-qualified name, as "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object o) { Destroy(o, 0f); }
		public static void Destroy(Object o, float t)
		{
			if (IsNull(o)) return;
			Host.QueueDestroy(o, t);
		}
		public static void DestroyImmediate(Object o) { if (!IsNull(o)) o.DestroyNow(); }
		public static void DontDestroyOnLoad(Object o) { Host.DontDestroy(o); }

		internal virtual void DestroyNow() { m_Destroyed = true; }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Host.Clone(original, parent, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Host.Clone(original, null, position, rotation); }

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			if (typeof(Component).IsAssignableFrom(type))
				return Host.All<Component>().Where(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy).Cast<Object>().ToArray();
			if (type == typeof(GameObject))
				return Host.AllObjects().Where(g => g.activeInHierarchy).Cast<Object>().ToArray();
			// Any other type, Object itself included, gives an empty array in this stub, whereas
			// Unity also returns other loaded objects of that type, such as ScriptableObject
			// instances.
			return new Object[0];
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal Scene m_Scene;
		int _layer;
		string _tag = "Untagged";

		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Type transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
			Transform tr = (Transform)Activator.CreateInstance(transformType, true);
			tr.m_GameObject = this;
			m_Components.Add(tr);
			Host.Register(tr);
			Host.AddRoot(this);
			foreach (Type t in components)
			{
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
			}
		}

		public Transform transform { get { return (Transform)m_Components[0]; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any value is stored here; Unity rejects a layer outside 0 to 31 with an error.
		/// </summary>
		public int layer { get { return _layer; } set { _layer = value; } }
		/// <summary>
		/// Any string is accepted here; Unity throws a UnityException when the tag is not defined
		/// in the project.
		/// </summary>
		public string tag { get { return _tag; } set { _tag = value; } }
		public Scene scene { get { return transform.root.gameObject.m_Scene; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf) return false;
				}
				return !m_Destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool wasActive = activeInHierarchy;
			m_ActiveSelf = value;
			bool isActive = activeInHierarchy;
			if (wasActive != isActive) Host.HierarchyActiveChanged(transform, isActive);
		}

		public bool CompareTag(string t) { return _tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			Host.InitSerializedFields(c, 0);
			m_Components.Add(c);
			Host.Register(c);
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				// Only the attribute's first type is added here; Unity adds every type the
				// attribute names, up to three.
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			}
			Host.ComponentAdded(c);
			return c;
		}

		internal IEnumerable<Component> Live() { return m_Components.Where(c => !c.m_Destroyed); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return Live().FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public Component GetComponent(string type) { return Live().FirstOrDefault(c => c.GetType().Name == type || c.GetType().FullName == type); }
		public T[] GetComponents<T>() { return Live().OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			CollectChildren(transform, includeInactive, found);
			return found.ToArray();
		}
		static void CollectChildren<T>(Transform t, bool includeInactive, List<T> found)
		{
			// The walk checks only each object's own active flag, starting at this one, so an
			// object under an inactive ancestor still yields its components; Unity skips objects
			// that are not active in the hierarchy when includeInactive is false.
			if (!includeInactive && !t.m_GameObject.m_ActiveSelf) return;
			found.AddRange(t.m_GameObject.Live().OfType<T>());
			foreach (Transform child in t.m_Children.ToArray()) CollectChildren(child, includeInactive, found);
		}
		public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			for (Transform t = transform; t != null; t = t.m_Parent)
			{
				if (includeInactive || t.m_GameObject.activeInHierarchy) found.AddRange(t.m_GameObject.Live().OfType<T>());
			}
			return found.ToArray();
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Host.AllObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; --i)
				{
					t = t.m_Parent;
					match = t != null && t.name == parts[i];
				}
				if (match && (!fromRoot || t.m_Parent == null)) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		/// <summary>
		/// An undefined tag just matches nothing in this stub; Unity throws a UnityException for
		/// it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Host.AllObjects().Where(g => g.activeInHierarchy && g.CompareTag(tag)).ToArray(); }

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			foreach (Transform child in transform.m_Children.ToArray()) child.m_GameObject.DestroyNow();
			if (activeInHierarchy) Host.HierarchyActiveChanged(transform, false);
			foreach (Component c in m_Components.ToArray()) c.DestroyComponent(false);
			transform.Detach();
			Host.RemoveRoot(this);
			m_Destroyed = true;
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.transform; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		internal override string NameOf() { return m_GameObject == null ? "" : m_GameObject.name; }
		internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public bool CompareTag(string t) { return m_GameObject.CompareTag(t); }

		internal override void DestroyNow()
		{
			// Destroying a Transform destroys its whole GameObject in this stub; Unity refuses and
			// logs an error that destroying the transform component is not allowed.
			if (this is Transform) { m_GameObject.DestroyNow(); return; }
			DestroyComponent(true);
		}

		internal void DestroyComponent(bool alone)
		{
			if (m_Destroyed) return;
			Behaviour b = this as Behaviour;
			if (alone && b != null && b.m_Enabled && m_GameObject.activeInHierarchy && b.m_Awoken) Host.SetEnabledState(b, false);
			if (b != null && b.m_Awoken) Host.Send(this, "OnDestroy");
			m_Destroyed = true;
			Host.Unregister(this);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		internal bool m_Awoken;
		internal bool m_EnabledCalled;
		internal bool m_Started;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (m_GameObject.activeInHierarchy && m_Awoken) Host.SetEnabledState(this, value);
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && !m_Destroyed; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
		public void StopCoroutine(IEnumerator routine) { Host.StopCoroutines(this, c => c._root == routine); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) Host.StopCoroutines(this, c => c == routine); }
		public void StopAllCoroutines() { Host.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time); }
		public void CancelInvoke(string methodName) { Host.CancelInvokes(this, methodName); }
	}

	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		protected Transform() { }

		public bool hasChanged { get; set; }

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent || (p != null && p.IsChildOf(this))) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = m_GameObject.activeInHierarchy;
			Detach();
			if (p == null) Host.AddRoot(m_GameObject);
			else
			{
				Host.RemoveRoot(m_GameObject);
				m_Parent = p;
				p.m_Children.Add(this);
			}
			if (worldPositionStays)
			{
				rotation = rot;
				position = pos;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			hasChanged = true;
			bool isActive = m_GameObject.activeInHierarchy;
			if (wasActive != isActive) Host.HierarchyActiveChanged(this, isActive);
			foreach (Component c in m_GameObject.Live().ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b == null || b.m_Awoken) Host.Send(c, "OnTransformParentChanged");
			}
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		internal void Detach()
		{
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = null;
		}

		public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
		public int childCount { get { return m_Children.Count; } }
		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException from the list here; Unity
		/// throws a UnityException saying the child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return m_Children[index]; }
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.m_Children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }
		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
			{
				if (t == p) return true;
			}
			return false;
		}
		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null) { Host.SetRootIndex(m_GameObject, index); return; }
			m_Parent.m_Children.Remove(this);
			m_Parent.m_Children.Insert(Mathf.Clamp(index, 0, m_Parent.m_Children.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; hasChanged = true; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; hasChanged = true; } }
		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Rotate(Vector3 eulers, Space space)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (space == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
		public void LookAt(Vector3 target, Vector3 worldUp)
		{
			Vector3 d = target - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}
	}
}
