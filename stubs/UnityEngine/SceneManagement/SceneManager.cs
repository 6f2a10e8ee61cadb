// Stand-in for UnityEngine.SceneManagement: scenes are named containers of root objects; what a scene name builds is the host's (Host.AddScene).
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal readonly SceneData data;
		internal Scene(SceneData data) { this.data = data; }

		public string name { get { return data == null ? null : data.name; } }
		public string path { get { return data == null ? "" : data.path; } }
		public int buildIndex { get { return data == null ? -1 : data.buildIndex; } }
		public bool isLoaded { get { return data != null && data.isLoaded; } }
		public int rootCount { get { return data == null ? 0 : data.roots.Count; } }
		public bool IsValid() { return data != null; }
		public GameObject[] GetRootGameObjects() { return data == null ? new GameObject[0] : data.roots.Where(g => g).ToArray(); }

		public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
		public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
		public override bool Equals(object other) { return other is Scene && ((Scene)other).data == data; }
		public override int GetHashCode() { return data == null ? 0 : data.GetHashCode(); }
	}

	public static class SceneManager
	{
		public static int sceneCount { get { return Host._scenes.Count; } }

		public static Scene GetActiveScene() { return new Scene(Host._activeScene); }
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded) return false;
			Host._activeScene = scene.data;
			return true;
		}
		public static Scene GetSceneAt(int index) { return new Scene(Host._scenes[index]); }
		public static Scene GetSceneByName(string name) { return new Scene(Host._scenes.FirstOrDefault(s => s.name == name || s.path == name)); }
		public static Scene GetSceneByPath(string path) { return new Scene(Host._scenes.FirstOrDefault(s => s.path == path)); }

		// Loading happens at the start of a later frame, as in Unity.
		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Host.QueueLoad(sceneBuildIndex, mode == LoadSceneMode.Additive); }
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Host.QueueLoad(sceneName, mode == LoadSceneMode.Additive); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Host.QueueLoad(sceneName, mode == LoadSceneMode.Additive); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Host.QueueLoad(sceneBuildIndex, mode == LoadSceneMode.Additive); }

		public static bool UnloadScene(string sceneName)
		{
			Scene scene = GetSceneByName(sceneName);
			if (!scene.IsValid()) return false;
			Host.UnloadScene(scene.data);
			return true;
		}
		public static bool UnloadScene(Scene scene)
		{
			if (!scene.IsValid()) return false;
			Host.UnloadScene(scene.data);
			return true;
		}
	}
}
