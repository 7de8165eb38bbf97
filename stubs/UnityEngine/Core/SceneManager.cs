// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: scenes are JSON files under Scenes/ (plain, no engine).
using System;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		public string name { get; internal set; }

		public bool isLoaded { get { return name != null; } }
	}

	public class SceneManager
	{
		internal static string activeScene;
		internal static string pendingScene;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene()
		{
			return new Scene { name = activeScene };
		}

		// As Unity: the scene changes after the current frame.
		public static void LoadScene(string sceneName)
		{
			pendingScene = sceneName;
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			LoadScene(sceneName);
		}

		// Destroys what is not DontDestroyOnLoad, then builds and wakes the new scene.
		internal static bool Load(string sceneName)
		{
			foreach (var root in GameObject.roots.ToArray())
				if (!root.dontDestroyOnLoad)
					Lifecycle.DestroyNow(root);
			var roots = ViewLoader.LoadScene(sceneName);
			if (roots == null)
				return false;
			activeScene = sceneName;
			foreach (var root in roots)
				Lifecycle.Activate(root);
			sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
			return true;
		}
	}
}
