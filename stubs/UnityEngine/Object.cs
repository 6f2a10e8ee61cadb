// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform (the host runs their messages, see Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int sNextId = 1;
		readonly int _id = sNextId++;
		string _name = "";
		internal bool _destroyed;

		public string name { get { return NameOf(); } set { SetName(value); } }
		internal virtual string NameOf() { return _name; }
		internal virtual void SetName(string value) { _name = value ?? ""; }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return _id; }
		public override int GetHashCode() { return _id; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && _destroyed); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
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

		internal virtual void DestroyNow() { _destroyed = true; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Host.Clone(original, null, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Host.Clone(original, parent, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Host.Clone(original, null, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Host.Clone(original, parent, position, rotation); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Host.Clone(original, null, position, rotation); }

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			if (typeof(Component).IsAssignableFrom(type))
				return Host.All<Component>().Where(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy).Cast<Object>().ToArray();
			if (type == typeof(GameObject))
				return Host.AllObjects().Where(g => g.activeInHierarchy).Cast<Object>().ToArray();
			return new Object[0];
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal Scene _scene;
		int _layer;
		string _tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Type transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
			Transform tr = (Transform)Activator.CreateInstance(transformType, true);
			tr._gameObject = this;
			_components.Add(tr);
			Host.Register(tr);
			Host.AddRoot(this);
			foreach (Type t in components)
			{
				if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
			}
		}

		public Transform transform { get { return (Transform)_components[0]; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get { return _layer; } set { _layer = value; } }
		public string tag { get { return _tag; } set { _tag = value; } }
		public bool isStatic { get; set; }
		public Scene scene { get { return transform.root.gameObject._scene; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t._parent)
				{
					if (!t._gameObject._activeSelf) return false;
				}
				return !_destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			bool isActive = activeInHierarchy;
			if (wasActive != isActive) Host.HierarchyActiveChanged(transform, isActive);
		}

		public bool CompareTag(string t) { return _tag == t; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			Host.InitSerializedFields(c, 0);
			_components.Add(c);
			Host.Register(c);
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
				{
					if (r != null && GetComponent(r) == null) AddComponent(r);
				}
			}
			Host.ComponentAdded(c);
			return c;
		}

		internal IEnumerable<Component> Live() { return _components.Where(c => !c._destroyed); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return Live().FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public Component GetComponent(string type) { return Live().FirstOrDefault(c => c.GetType().Name == type || c.GetType().FullName == type); }
		public T[] GetComponents<T>() { return Live().OfType<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return Live().Where(c => type.IsInstanceOfType(c)).ToArray(); }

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
			if (!includeInactive && !t._gameObject._activeSelf) return;
			found.AddRange(t._gameObject.Live().OfType<T>());
			foreach (Transform child in t._children.ToArray()) CollectChildren(child, includeInactive, found);
		}
		public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			for (Transform t = transform; t != null; t = t._parent)
			{
				if (includeInactive || t._gameObject.activeInHierarchy) found.AddRange(t._gameObject.Live().OfType<T>());
			}
			return found.ToArray();
		}

		public void SendMessage(string method) { foreach (Component c in Live().ToArray()) Host.Send(c, method); }
		public void SendMessage(string method, object value) { foreach (Component c in Live().ToArray()) Host.Send(c, method, value); }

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
					t = t._parent;
					match = t != null && t.name == parts[i];
				}
				if (match && (!fromRoot || t._parent == null)) return go;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Host.AllObjects().Where(g => g.activeInHierarchy && g.CompareTag(tag)).ToArray(); }

		internal override void DestroyNow()
		{
			if (_destroyed) return;
			foreach (Transform child in transform._children.ToArray()) child._gameObject.DestroyNow();
			if (activeInHierarchy) Host.HierarchyActiveChanged(transform, false);
			foreach (Component c in _components.ToArray()) c.DestroyComponent(false);
			transform.Detach();
			Host.RemoveRoot(this);
			_destroyed = true;
		}
	}

	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject == null ? null : _gameObject.transform; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
		internal override string NameOf() { return _gameObject == null ? "" : _gameObject.name; }
		internal override void SetName(string value) { if (_gameObject != null) _gameObject.name = value; }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>() { return _gameObject.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return _gameObject.GetComponentsInParent<T>(includeInactive); }
		public bool CompareTag(string t) { return _gameObject.CompareTag(t); }
		public void SendMessage(string method) { _gameObject.SendMessage(method); }

		internal override void DestroyNow()
		{
			if (this is Transform) { _gameObject.DestroyNow(); return; }
			DestroyComponent(true);
		}

		internal void DestroyComponent(bool alone)
		{
			if (_destroyed) return;
			Behaviour b = this as Behaviour;
			if (alone && b != null && b._enabled && _gameObject.activeInHierarchy && b._awoken) Host.SetEnabledState(b, false);
			if (b != null && b._awoken) Host.Send(this, "OnDestroy");
			_destroyed = true;
			Host.Unregister(this);
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		internal bool _awoken;
		internal bool _enabledCalled;
		internal bool _started;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (_gameObject.activeInHierarchy && _awoken) Host.SetEnabledState(this, value);
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy && !_destroyed; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout { get; set; }

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Host.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			return StartCoroutine((IEnumerator)m.Invoke(this, value == null ? new object[0] : new[] { value }));
		}
		public void StopCoroutine(IEnumerator routine) { Host.StopCoroutines(this, c => c._root == routine); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) Host.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(string methodName) { Host.StopCoroutines(this, c => c._methodName == methodName); }
		public void StopAllCoroutines() { Host.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Host.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { Host.CancelInvokes(this, methodName); }
		public bool IsInvoking(string methodName) { return Host.IsInvoking(this, methodName); }
		public bool IsInvoking() { return Host.IsInvoking(this, null); }

		public static void print(object message) { Debug.Log(message); }
	}

	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		Vector3 _localPosition = Vector3.zero;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		protected Transform() { }

		public bool hasChanged { get; set; }

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == _parent || (p != null && p.IsChildOf(this))) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = _gameObject.activeInHierarchy;
			Detach();
			if (p == null) Host.AddRoot(_gameObject);
			else
			{
				Host.RemoveRoot(_gameObject);
				_parent = p;
				p._children.Add(this);
			}
			if (worldPositionStays)
			{
				rotation = rot;
				position = pos;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			hasChanged = true;
			bool isActive = _gameObject.activeInHierarchy;
			if (wasActive != isActive) Host.HierarchyActiveChanged(this, isActive);
			foreach (Component c in _gameObject.Live().ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b == null || b._awoken) Host.Send(c, "OnTransformParentChanged");
			}
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		internal void Detach()
		{
			if (_parent != null) _parent._children.Remove(this);
			_parent = null;
		}

		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t._children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }
		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t._parent)
			{
				if (t == p) return true;
			}
			return false;
		}
		public int GetSiblingIndex() { return _parent == null ? Host.RootIndex(_gameObject) : _parent._children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			if (_parent == null) { Host.SetRootIndex(_gameObject, index); return; }
			_parent._children.Remove(this);
			_parent._children.Insert(Mathf.Clamp(index, 0, _parent._children.Count), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public void DetachChildren() { foreach (Transform c in _children.ToArray()) c.SetParent(null); }

		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; hasChanged = true; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; hasChanged = true; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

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
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v) { return rotation * Vector3.Scale(lossyScale, v); }
		public Vector3 InverseTransformVector(Vector3 v)
		{
			Vector3 s = lossyScale;
			Vector3 r = Quaternion.Inverse(rotation) * v;
			return new Vector3(Div(r.x, s.x), Div(r.y, s.y), Div(r.z, s.z));
		}

		public void Translate(Vector3 t) { Translate(t, Space.Self); }
		public void Translate(Vector3 t, Space space) { position += space == Space.Self ? TransformDirection(t) : t; }
		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space space)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (space == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space space)
		{
			if (space == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
		public void LookAt(Vector3 target, Vector3 worldUp)
		{
			Vector3 d = target - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale); } }
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }
	}
}
