// Stand-in for the Unity player loop (stand-in only, no Unity counterpart): the world's objects and scenes, the messages, one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		static List<Component> m_Components = new List<Component>();
		static List<MonoBehaviour> _pendingStart = new List<MonoBehaviour>();
		static List<Behaviour> _deferred;
		static List<Coroutine> _coroutines = new List<Coroutine>();
		static List<InvokeEntry> _invokes = new List<InvokeEntry>();
		static List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
		static List<KeyValuePair<string, Action>> _buildScenes = new List<KeyValuePair<string, Action>>();
		internal static List<SceneData> _scenes = new List<SceneData>();
		internal static SceneData _activeScene;
		static SceneData _dontDestroyScene;
		internal static SceneData _buildingScene;
		internal static List<AsyncOperation> _pendingLoads = new List<AsyncOperation>();
		internal static bool _inFixedStep;

		public static bool quitRequested;
		public static List<string> log = new List<string>();
		public static event Action<string> logged;
		internal static void RaiseLogged(string line) { if (logged != null) logged(line); }

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
		}

		static Host() { Reset(); }

		// ---- stand-in API for the host program and tests ------------------------------------------

		public static void Reset()
		{
			foreach (Component c in m_Components) c.m_Destroyed = true;
			foreach (SceneData s in _scenes) foreach (GameObject g in s.roots) MarkDestroyed(g.transform);
			m_Components = new List<Component>();
			_pendingStart = new List<MonoBehaviour>();
			_deferred = null;
			_coroutines = new List<Coroutine>();
			_invokes = new List<InvokeEntry>();
			_destroyQueue = new List<KeyValuePair<Object, float>>();
			_buildScenes = new List<KeyValuePair<string, Action>>();
			_scenes = new List<SceneData>();
			_pendingLoads = new List<AsyncOperation>();
			_activeScene = NewScene("Untitled", "");
			_dontDestroyScene = null;
			_buildingScene = null;
			_inFixedStep = false;
			quitRequested = false;
			log = new List<string>();
			Time.ResetClock();
			// The same seed on every Reset makes random sequences repeat from run to run, while
			// Unity seeds its generator differently at each start.
			Random.InitState(12345);
			Input.ResetDevices();
			Physics.ResetWorld();
			AudioListener.ResetWorld();
			RenderSettings.ResetWorld();
			FMODUnity.RuntimeManager.ResetWorld();
		}

		static void MarkDestroyed(Transform t)
		{
			t.m_GameObject.m_Destroyed = true;
			foreach (Transform c in t.m_Children) MarkDestroyed(c);
		}

		public static void AddScene(string name, Action build) { _buildScenes.Add(new KeyValuePair<string, Action>(name, build)); }

		// Builds objects as a scene load does: Awake and OnEnable are sent once the whole build has run.
		public static void Build(Action build)
		{
			bool outer = _deferred == null;
			if (outer) _deferred = new List<Behaviour>();
			try { build(); }
			finally
			{
				if (outer)
				{
					List<Behaviour> deferred = _deferred;
					_deferred = null;
					foreach (Behaviour b in deferred)
					{
						if (!b.m_Destroyed && b.m_GameObject.activeInHierarchy) AwakeAndEnable(b);
					}
				}
			}
		}

		public static void Run(float seconds, float deltaTime = 1f / 60f)
		{
			float end = Time.unscaledTime + seconds - deltaTime * 0.5f;
			while (Time.unscaledTime < end && !quitRequested) Frame(deltaTime);
		}

		public static void Frame(float deltaTime = 1f / 60f)
		{
			Time.BeginFrame(deltaTime);
			Input.BeginFrame();
			// A queued load completes in one step at the start of the next frame, while Unity's
			// asynchronous loads may take several frames.
			CompleteSceneLoads();
			RunStarts();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				Time.BeginFixedStep();
				_inFixedStep = true;
				foreach (MonoBehaviour b in Running()) Send(b, "FixedUpdate");
				Physics.Step();
				ResumeCoroutines(c => c._wait is WaitForFixedUpdate);
				_inFixedStep = false;
				RunStarts();
			}
			RunStarts();
			foreach (MonoBehaviour b in Running()) Send(b, "Update");
			RunInvokes();
			ResumeCoroutines(c => c._wait == null || c._wait is WaitForSeconds || c._wait is Coroutine || c._wait is AsyncOperation);
			foreach (MonoBehaviour b in Running()) Send(b, "LateUpdate");
			ResumeCoroutines(c => c._wait is WaitForEndOfFrame);
			RunDestroys();
			Input.EndFrame();
		}

		public static IEnumerable<T> All<T>() where T : Component { return m_Components.OfType<T>().Where(c => !c.m_Destroyed).ToArray(); }

		public static bool Send(Component c, string method, params object[] args)
		{
			if (c == null || c.m_Destroyed) return false;
			MethodInfo m = FindMethod(c.GetType(), method, args.Length);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(c, args);
				MonoBehaviour mb = c as MonoBehaviour;
				// Any message that returns an IEnumerator runs as a coroutine here, Awake and
				// Update included, while Unity does this for Start and some event messages but not
				// for Awake or Update.
				if (result is IEnumerator && mb != null) mb.StartCoroutine((IEnumerator)result);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException, c); }
			return true;
		}

		// ---- internal: objects ---------------------------------------------------------------------

		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			string key = type.AssemblyQualifiedName + ":" + name + ":" + argc;
			MethodInfo found;
			if (_methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition);
			}
			_methods[key] = found;
			return found;
		}

		// As Unity's serializer leaves them: a script's serialized strings, arrays, lists and serializable classes are never null.
		internal static void InitSerializedFields(object target, int depth)
		{
			if (depth > 7) return;
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				if ((t.Namespace ?? "").StartsWith("UnityEngine")) break;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsNotSerialized || f.IsInitOnly || f.GetValue(target) != null) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(target, "");
					else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(ft));
					else if (ft.IsClass && !ft.IsAbstract && !ft.IsGenericType && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						object value = Activator.CreateInstance(ft);
						InitSerializedFields(value, depth + 1);
						f.SetValue(target, value);
					}
				}
			}
		}

		internal static void Register(Component c) { m_Components.Add(c); }
		internal static void Unregister(Component c)
		{
			m_Components.Remove(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				_pendingStart.Remove(mb);
				StopCoroutines(mb, co => true);
				CancelInvokes(mb, null);
			}
		}

		internal static IEnumerable<GameObject> AllObjects()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (SceneData s in _scenes) foreach (GameObject g in s.roots.ToArray()) Collect(g.transform, all);
			return all;
		}
		static void Collect(Transform t, List<GameObject> all)
		{
			all.Add(t.m_GameObject);
			foreach (Transform c in t.m_Children) Collect(c, all);
		}

		internal static SceneData NewScene(string name, string path)
		{
			SceneData s = new SceneData { name = name, path = path, isLoaded = true };
			_scenes.Add(s);
			return s;
		}

		internal static void AddRoot(GameObject g)
		{
			if (g.m_Scene.data == null) g.m_Scene = new Scene(_buildingScene ?? _activeScene);
			if (!g.m_Scene.data.roots.Contains(g)) g.m_Scene.data.roots.Add(g);
		}
		internal static void RemoveRoot(GameObject g) { if (g.m_Scene.data != null) g.m_Scene.data.roots.Remove(g); }
		internal static void SetRootIndex(GameObject g, int index)
		{
			List<GameObject> roots = g.m_Scene.data.roots;
			roots.Remove(g);
			roots.Insert(Mathf.Clamp(index, 0, roots.Count), g);
		}

		internal static void DontDestroy(Object o)
		{
			GameObject g = o is Component ? ((Component)o).gameObject : o as GameObject;
			if (g == null) return;
			g = g.transform.root.gameObject;
			if (_dontDestroyScene == null) _dontDestroyScene = NewScene("DontDestroyOnLoad", "");
			RemoveRoot(g);
			g.m_Scene = new Scene(_dontDestroyScene);
			AddRoot(g);
		}

		// ---- internal: messages --------------------------------------------------------------------

		internal static void ComponentAdded(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null) return;
			if (b is MonoBehaviour) _pendingStart.Add((MonoBehaviour)b);
			if (_deferred != null) _deferred.Add(b);
			else if (b.m_GameObject.activeInHierarchy) AwakeAndEnable(b);
		}

		static void AwakeAndEnable(Behaviour b)
		{
			if (!b.m_Awoken)
			{
				b.m_Awoken = true;
				Send(b, "Awake");
			}
			if (b.m_Enabled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy) SetEnabledState(b, true);
		}

		internal static void SetEnabledState(Behaviour b, bool enabled)
		{
			if (b.m_EnabledCalled == enabled) return;
			b.m_EnabledCalled = enabled;
			Send(b, enabled ? "OnEnable" : "OnDisable");
		}

		internal static void HierarchyActiveChanged(Transform t, bool active)
		{
			if (t != t.m_GameObject.transform || (t.m_GameObject.m_ActiveSelf == false && active)) return;
			foreach (Component c in t.m_GameObject.Live().ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b == null) continue;
				if (active)
				{
					if (_deferred != null) { if (!_deferred.Contains(b)) _deferred.Add(b); }
					else AwakeAndEnable(b);
				}
				else
				{
					if (b.m_EnabledCalled) SetEnabledState(b, false);
					if (b is MonoBehaviour) StopCoroutines((MonoBehaviour)b, co => true);
				}
			}
			foreach (Transform child in t.m_Children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf) HierarchyActiveChanged(child, active);
			}
		}

		static IEnumerable<MonoBehaviour> Running()
		{
			return m_Components.OfType<MonoBehaviour>().Where(b => b.m_Started).ToArray().Where(b => b.isActiveAndEnabled);
		}

		static void RunStarts()
		{
			for (int guard = 0; guard < 100; ++guard)
			{
				MonoBehaviour[] ready = _pendingStart.Where(b => b.m_Awoken && b.isActiveAndEnabled).ToArray();
				if (ready.Length == 0) return;
				foreach (MonoBehaviour b in ready)
				{
					if (b.m_Started || !b.isActiveAndEnabled) continue;
					b.m_Started = true;
					_pendingStart.Remove(b);
					Send(b, "Start");
				}
			}
		}

		// ---- internal: coroutines and invokes --------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine);
			_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in _coroutines.Where(c => c._owner == owner && which(c)).ToArray()) Finish(co);
		}

		static void Finish(Coroutine co)
		{
			co._done = true;
			_coroutines.Remove(co);
		}

		static void ResumeCoroutines(Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (co._done || !which(co) || co._frame >= Time.frameCount && !(co._wait is WaitForEndOfFrame || co._wait is WaitForFixedUpdate)) continue;
				if (co._wait is WaitForSeconds && Time.time < co._until) continue;
				if (co._wait is Coroutine && !((Coroutine)co._wait)._done) continue;
				if (co._wait is AsyncOperation && !((AsyncOperation)co._wait).isDone) continue;
				Step(co);
			}
		}

		static void Step(Coroutine co)
		{
			co._wait = null;
			while (co._stack.Count > 0)
			{
				IEnumerator top = co._stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e, co._owner);
					Finish(co);
					return;
				}
				if (co._done) return;
				if (!moved)
				{
					co._stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					co._stack.Push((IEnumerator)current);
					continue;
				}
				if (current is Coroutine && ((Coroutine)current)._done) continue;
				if (current is AsyncOperation && ((AsyncOperation)current).isDone) continue;
				co._wait = current as YieldInstruction;
				co._frame = Time.frameCount;
				if (current is WaitForSeconds) co._until = Time.time + ((WaitForSeconds)current)._seconds;
				return;
			}
			Finish(co);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			_invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time });
		}
		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			_invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry i in _invokes.OrderBy(i => i.time).ToArray())
			{
				if (i.time > Time.time || !_invokes.Contains(i)) continue;
				_invokes.Remove(i);
				if (!Send(i.owner, i.method)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
			}
		}

		// ---- internal: destroy, clone, scenes ------------------------------------------------------

		internal static void QueueDestroy(Object o, float t) { _destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> d in _destroyQueue.ToArray())
			{
				if (d.Value > Time.time) continue;
				_destroyQueue.Remove(d);
				if (d.Key) d.Key.DestroyNow();
			}
		}

		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (source == null) return (Object)original.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = null;
			Build(() =>
			{
				copy = CloneObject(source, map);
				copy.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map.ToArray())
				{
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				}
				if (parent != null) copy.transform.SetParent(parent, false);
				if (position.HasValue) copy.transform.position = position.Value;
				if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			});
			return original is Component ? map[original] : copy;
		}

		static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, source.transform.GetType());
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.m_ActiveSelf = source.m_ActiveSelf;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.Live().Skip(1))
			{
				Component cc = copy.AddComponent(c.GetType());
				map[c] = cc;
				if (c is Behaviour) ((Behaviour)cc).m_Enabled = ((Behaviour)c).m_Enabled;
			}
			foreach (Transform child in source.transform.m_Children)
			{
				GameObject childCopy = CloneObject(child.m_GameObject, map);
				childCopy.transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// A field declared in a UnityEngine-namespace type, or in an assembly other
					// than this one, counts as serialized even when private and unmarked, so the
					// clone gets its value. Unity's Instantiate copies only serialized fields and
					// leaves the others at their initial values.
					bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), true) || (t.Namespace ?? "").StartsWith("UnityEngine") || f.DeclaringType.Assembly != typeof(Host).Assembly;
					if (!serialized || f.IsNotSerialized || f.IsInitOnly) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object mapped;
			if (!ReferenceEquals(o, null) && map.TryGetValue(o, out mapped)) return mapped;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; ++i) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			// Any other value, such as an instance of a serializable class, is shared between the
			// original and the clone, while Unity's Instantiate gives the clone its own copy of
			// such an object.
			return value;
		}

		static string SceneName(string path)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			return name.EndsWith(".unity") ? name.Substring(0, name.Length - 6) : name;
		}

		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			int index = _buildScenes.FindIndex(s => s.Key == name || SceneName(s.Key) == name);
			if (index < 0)
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			return QueueLoad(index, additive);
		}

		internal static AsyncOperation QueueLoad(int index, bool additive)
		{
			if (index < 0 || index >= _buildScenes.Count)
			{
				Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			AsyncOperation op = new AsyncOperation { _sceneIndex = index, _additive = additive };
			_pendingLoads.Add(op);
			return op;
		}

		internal static void LoadNow(int index, bool additive)
		{
			if (!additive)
			{
				foreach (SceneData s in _scenes.ToArray())
				{
					if (s == _dontDestroyScene) continue;
					foreach (GameObject g in s.roots.ToArray()) g.DestroyNow();
					s.isLoaded = false;
					_scenes.Remove(s);
				}
				foreach (Coroutine co in _coroutines.ToArray()) if (co._owner.m_Destroyed) Finish(co);
				_pendingLoads.Clear();
				_destroyQueue.Clear();
				// timeScale returns to 1 on each single load here, while Unity keeps timeScale
				// across scene loads.
				Time.timeScale = 1f;
			}
			KeyValuePair<string, Action> entry = _buildScenes[index];
			string name = SceneName(entry.Key);
			SceneData scene = NewScene(name, entry.Key);
			if (!additive) _activeScene = scene;
			SceneData previous = _buildingScene;
			_buildingScene = scene;
			try { Build(entry.Value); }
			finally { _buildingScene = previous; }
		}

		static void CompleteSceneLoads()
		{
			foreach (AsyncOperation op in _pendingLoads.ToArray())
			{
				if (!_pendingLoads.Contains(op)) continue;
				if (!op.allowSceneActivation)
				{
					op._progress = 0.9f;
					continue;
				}
				_pendingLoads.Remove(op);
				LoadNow(op._sceneIndex, op._additive);
				op._progress = 1f;
				op._isDone = true;
			}
		}

		internal static void UnloadScene(SceneData scene)
		{
			if (scene == null || !_scenes.Contains(scene)) return;
			foreach (GameObject g in scene.roots.ToArray()) g.DestroyNow();
			scene.isLoaded = false;
			_scenes.Remove(scene);
			if (_activeScene == scene) _activeScene = _scenes.FirstOrDefault();
		}
	}

	internal class SceneData
	{
		public string name;
		public string path;
		public bool isLoaded;
		public List<GameObject> roots = new List<GameObject>();
	}
}
