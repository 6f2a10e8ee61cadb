// Stand-in for UnityEngine.SceneManagement: scenes are named containers of root objects; what a scene name builds is the host's (Host.AddScene).
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal readonly SceneData data;
		internal Scene(SceneData data) { this.data = data; }

		public string path { get { return data == null ? "" : data.path; } }
		public bool isLoaded { get { return data != null && data.isLoaded; } }
		public bool IsValid() { return data != null; }
		public GameObject[] GetRootGameObjects() { return data == null ? new GameObject[0] : data.roots.Where(g => g).ToArray(); }
	}

	public static class SceneManager
	{
		public static Scene GetSceneByName(string name) { return new Scene(Host._scenes.FirstOrDefault(s => s.name == name || s.path == name)); }

		// Loading happens at the start of a later frame, as in Unity.
		public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Host.QueueLoad(sceneBuildIndex, mode == LoadSceneMode.Additive); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Host.QueueLoad(sceneName, mode == LoadSceneMode.Additive); }

		public static bool UnloadScene(string sceneName)
		{
			Scene scene = GetSceneByName(sceneName);
			if (!scene.IsValid()) return false;
			Host.UnloadScene(scene.data);
			return true;
		}
	}
}
