using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

/// <summary>
/// Wraps a scene asset that is loaded additively at runtime. GetComponentsInChildren also returns
/// this component, hence the childScene != this checks.
/// </summary>
public class TTSubScene : MonoBehaviour
{
	public enum RuntimeLoadSettings
	{
		AllowEditorPreload,	// The scene can be added through the editor
		LoadManually,		// Manually load this scene (via code)
		LoadAutomatically	// Load this scene when the application runs
	}

	public enum EditorLoadSettings
	{
		OpenAutomatically,	// When the scene is moused over by the mouse, open it immediately (no progress bar)
		OpenManually		// Expand the scene manually through the hierarchy
	}

	public enum ChildSubScenes
	{
		IgnoreChildren,		// Any subscenes beneath this one will not be loaded
		IncludeChildren		// Subscenes below this one will be loaded too
	}


	public Object _sceneAsset;

	public RuntimeLoadSettings _runtimeLoad				= RuntimeLoadSettings.LoadManually;
	public EditorLoadSettings _editorLoad				= EditorLoadSettings.OpenAutomatically;

	// We need to keep these for convenience so that we can refer to the full scene path
	// without the Assets directory. The Unity editor has a nasty habit of clearing these serialized
	// variables when scripts are reloaded :/ It's almost seems to be like the OnEnable function takes
	// precedence over the deserialized values. Scouring the documentation uncovered
	// the MonoBehaviour.OnValidate method, which is invoked whenever a MonoBehaviour
	// object is loaded or deserialized OR a property is changed in the editor.
	[SerializeField]
	string _sceneAssetPath;

	// Yet another hack. SceneManager.SetActiveScene doesn't appear to like scene paths/indicies; it wants scene names.
	// We could grab the whole scene object, but this requires calling a scene API function that is still experimental/a prototype
	[SerializeField]
	string _sceneAssetName;

	string _scenePathForLoading;
	AsyncOperation _sceneLoading;
	
	TTSubScene[] _childrenScenes;

	TTWaitForAsync _waitForAsyncYield;

	// For the editor systems to load a subscene, we have an index lookup that lists all the subscenes available
	static Dictionary<string, TTSubScene> sSubSceneIndex	= new Dictionary<string, TTSubScene>();

	/// <summary>
	/// Returns null when no subscene is indexed under the path.
	/// </summary>
	public static TTSubScene GetSubSceneByPath(string path)
	{
		TTSubScene subscene		= null;
		sSubSceneIndex.TryGetValue(path, out subscene);

		return subscene;
	}


	void Awake()
	{
		if (_sceneAssetPath != null)
		{
			// Use this path if we need to load the subscene at runtime (remove the "Assets" and file extension)
			_scenePathForLoading		= _sceneAssetPath.Replace("Assets/", string.Empty).Replace(".unity", string.Empty);
		}

		_childrenScenes				= GetComponentsInChildren<TTSubScene>();

		// One wait object is reused for every load; ChangeOperation swaps in the current
		// operation.
		_waitForAsyncYield			= new TTWaitForAsync(null);
	}

	// Loads the subscene in the game/runtime space (additively)
	public IEnumerator LoadAdditive(bool activeOnLoad = true)
	{
		// In edit mode, or with no serialized path, the coroutine ends without yielding.
		if (Application.isPlaying == true && _scenePathForLoading != null)
		{
			// Load scenes asynchronously (there can be a lot of things to load)
			// LoadSceneAsync only distinguishes between single or additive loading
			// Additive simply means new scenes are loaded without the active one being unloaded
			if (HasLoaded() == false)
			{
				_sceneLoading					= SceneManager.LoadSceneAsync(_scenePathForLoading, LoadSceneMode.Additive);

				// This is a bit useless, when we activate the scene by setting allowSceneActivation to false
				// The scene activates automatically upon load completion. Probably won't make a difference
				// to the user, but could improve runtime performance in certain situations - see the documentation
				// for more details
				_sceneLoading.allowSceneActivation		= activeOnLoad;

				_waitForAsyncYield.ChangeOperation(_sceneLoading);

				// Hold off on doing anything until the scene has completed loading
				// This will yield for LoadSceneAsync to complete...
				yield return _waitForAsyncYield;
			}
		}
	}

	// This function always preserves the hierarchical structure of children sub scenes
	public IEnumerator LoadAdditiveChildren(bool activeOnLoad = true)
	{
		// The parent is awaited before any child starts, so loading is sequential and depth-first.
		// _childrenScenes holds all descendants, not only direct children, so a grandchild is
		// reached more than once; HasLoaded stops a repeat load once it has loaded.
		yield return LoadAdditive(activeOnLoad);

		// Load any children scenes
		for (int i = 0; i < _childrenScenes.Length; ++i)
		{
			TTSubScene childScene		= _childrenScenes[i];
			if (childScene != this)
			{
				yield return childScene.LoadAdditiveChildren(activeOnLoad);
			}
		}
	}

	// The scene needs to have been loaded with activeOnLoad set to false
	public void ActivateScene(bool activateChildren = true)
	{
		// Returns when no load was started or it already finished. Only a pending load started
		// with activeOnLoad false can be activated here.
		if (_sceneLoading == null || _sceneLoading.isDone == true)
		{
			return;
		}

		// The scene has already been loaded, but is now being activated
		_sceneLoading.allowSceneActivation	= true;

		if (activateChildren == true)
		{
			for (int i = 0; i < _childrenScenes.Length; ++i)
			{
				TTSubScene childScene		= _childrenScenes[i];
				if (childScene != this)
				{
					childScene.ActivateScene(true);
				}
			}
		}
	}

	public void Unload()
	{
		if (Application.isPlaying == true && _scenePathForLoading != null)
		{
			// NB Unloading the active from the scene hierarchy, requires using scene IDs (e.g. indexes or paths)
			// Using the scene reference only works for the Unity editor/development state
			SceneManager.UnloadScene(_scenePathForLoading);

			// This should automatically shut down addititve children scenes first...
			SceneManager.UnloadScene(_sceneAssetName);

			// But we might end up with a hierarchy that has misbehaving children,
			// so for good measure we're going to unload hierarchically.
			// Usually there's only one solitary child in the top-down hierarchy order.
			for (int i = 0; i < _childrenScenes.Length; ++i)
			{
				TTSubScene childScene		= _childrenScenes[i];
				if (childScene != this)
				{
					childScene.Unload();
				}
			}
		}
	}

	public bool HasLoaded()
	{
		// A missing name is treated as not loaded.
		if (_sceneAssetName == null)
		{
			return false;
		}

		Scene subScene	= SceneManager.GetSceneByName(_sceneAssetName);
	
		return subScene.isLoaded;
	}

	public string GetSceneName()
	{
		return _sceneAssetName;
	}


	public GameObject[] GetRootGameObjects()
	{
		// Returns null rather than an empty array, so callers must check.
		if (HasLoaded() == false)
		{
			return null;
		}

		Scene subScene				= SceneManager.GetSceneByName(_sceneAssetName);

		return subScene.GetRootGameObjects();
	}

	void Start()
	{
		// Start runs after every Awake, so paths and child lists are already set when loading
		// begins.
		if (Application.isPlaying == true && _runtimeLoad == RuntimeLoadSettings.LoadAutomatically && HasLoaded() == false)
		{
			StartCoroutine(LoadAdditiveChildren(true));
		}
	}
}
