// Stands in for the Unity engine: scenes, asynchronous operations, asset bundles and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class AsyncOperation
	{
		private static readonly List<AsyncOperation> _pending = new List<AsyncOperation>();
		private readonly Action _work;

		internal AsyncOperation(Action work = null)
		{
			_work = work;
			_pending.Add(this);
		}

		public bool isDone { get; private set; }

		/// <summary>The operations asked for before this frame finish now, in order.</summary>
		internal static void Progress()
		{
			var due = _pending.ToArray();
			_pending.Clear();
			foreach (var op in due)
			{
				if (op._work != null)
					Engine.Call(op._work);
				op.isDone = true;
			}
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundleCreateRequest(AssetBundle bundle) : base() => assetBundle = bundle;

		public AssetBundle assetBundle { get; }
	}

	public class AssetBundle : Object
	{
		private static readonly Dictionary<string, AssetBundle> _registry = new Dictionary<string, AssetBundle>();
		private Dictionary<string, Object> _assets;
		internal Dictionary<string, Action> _scenes;
		internal bool _loaded;

		/// <summary>Host side: a bundle file with its assets by local id and its scenes by path.</summary>
		public static void Register(string fileName, Dictionary<string, Object> assets, Dictionary<string, Action> scenes) =>
			_registry[fileName] = new AssetBundle { name = fileName, _assets = assets, _scenes = scenes };

		internal static AssetBundle WithScene(string path) =>
			_registry.Values.FirstOrDefault(b => b._loaded && b._scenes.ContainsKey(path))
			?? throw new InvalidOperationException($"Scene '{path}' is not in a loaded AssetBundle");

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			var bundle = _registry.TryGetValue(Path.GetFileName(path), out var b) ? b : throw new FileNotFoundException(path);
			if (bundle._loaded)
				throw new InvalidOperationException($"The AssetBundle '{bundle.name}' is already loaded");
			bundle._loaded = true;
			return new AssetBundleCreateRequest(bundle);
		}

		public T LoadAsset<T>(string name) where T : Object => (T)_assets[name];
		/// <summary>
		/// Finishes with nothing loaded, while Unity's returns an AssetBundleRequest that carries
		/// the bundle's assets.
		/// </summary>
		public AsyncOperation LoadAllAssetsAsync() => new AsyncOperation();
		public string[] GetAllScenePaths() => _scenes.Keys.ToArray();
		/// <summary>
		/// Only marks the bundle unloaded and ignores the flag; in Unity, true also destroys the
		/// objects loaded from the bundle.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) => _loaded = false;
	}

	public static class Resources
	{
		private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

		/// <summary>Host side.</summary>
		public static void Register(string name, Object asset) => _assets[name] = asset;

		public static T Load<T>(string path) where T : Object => _assets.TryGetValue(path, out var a) ? a as T : null;
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }
	public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }

	internal class SceneData
	{
		public string name;
		public int buildIndex = -1;
		public Action build;
	}

	public struct Scene
	{
		internal SceneData _data;

		public int buildIndex => _data.buildIndex;
	}

	public static class SceneManager
	{
		internal static SceneData _active, _building;
		internal static readonly SceneData _dontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad" };
		private static readonly Dictionary<int, SceneData> _buildScenes = new Dictionary<int, SceneData>();
		private static readonly List<SceneData> _loaded = new List<SceneData>();

		/// <summary>Host side: build scene <paramref name="index"/> is made by <paramref name="build"/>.</summary>
		public static void Register(int index, string name, Action build) =>
			_buildScenes[index] = new SceneData { name = name, buildIndex = index, build = build };

		public static int sceneCount => _loaded.Count;
		public static Scene GetSceneAt(int index) => new Scene { _data = _loaded[index] };
		public static Scene GetSceneByPath(string scenePath) => new Scene { _data = _loaded.LastOrDefault(s => s.name == scenePath) };

		public static bool SetActiveScene(Scene scene)
		{
			_active = scene._data;
			// Always gives true, even for a scene that is not loaded, where Unity gives false.
			return true;
		}

		/// <summary>
		/// Both overloads ignore the mode and always add the scene beside those already loaded,
		/// whereas Unity's Single mode unloads the others first.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) =>
			new AsyncOperation(() => Load(BuildScene(sceneBuildIndex), false));

		public static AsyncOperation LoadSceneAsync(string scenePath, LoadSceneMode mode)
		{
			var build = AssetBundle.WithScene(scenePath)._scenes[scenePath];
			return new AsyncOperation(() => Load(new SceneData { name = scenePath, build = build }, false));
		}

		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) =>
			UnloadSceneAsync(new Scene { _data = _loaded.Last(s => s.buildIndex == sceneBuildIndex) }, UnloadSceneOptions.None);

		public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) =>
			new AsyncOperation(() =>
			{
				foreach (var go in Engine._objects.Where(o => o._scene == scene._data && o.transform.parent == null).ToArray())
					Engine.DestroyNow(go);
				_loaded.Remove(scene._data);
				if (_active == scene._data)
					_active = _loaded.FirstOrDefault();
				Engine.Log($"scene unloaded {scene._data.name}");
			});

		internal static SceneData BuildScene(int index) =>
			new SceneData { name = _buildScenes[index].name, buildIndex = index, build = _buildScenes[index].build };

		/// <summary>Makes the scene's objects, then wakes them in creation order.</summary>
		internal static void Load(SceneData scene, bool activate)
		{
			_building = scene;
			try
			{
				scene.build();
			}
			finally
			{
				_building = null;
			}
			_loaded.Add(scene);
			if (activate || _active == null)
				_active = scene;
			Engine.Log($"scene loaded {scene.name}");
			foreach (var b in Engine._behaviours.Where(b => b.gameObject._scene == scene).ToArray())
				Engine.Wake(b);
		}
	}
}
