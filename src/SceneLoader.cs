/*
 * Changes scenes through an additive loader scene that fades. Load stores the target and objects
 * statically and opens the loader scene, whose Start fades in; FadedIn runs UnloadThenLoad, which
 * unloads every other scene, drops unneeded bundles, loads new ones, preloads assets, fills
 * GameController.prefabs and loads the target scene. It then fades out, and FadedOut unloads the
 * loader scene. Loaded bundles stay cached across loads in a static dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    private static SceneLoader _instance;
    private static Dictionary<string, AssetBundle> _loadedBundles = new Dictionary<string, AssetBundle>();

    private static GameData _sceneToLoad;
    private static ObjectFromBundle[] _objectsToLoad;

    private Animator _animator;

    public static void Load(GameData scene, ObjectFromBundle[] objects = null)
    {
        _sceneToLoad = scene;
        _objectsToLoad = objects;
        // The target lives in static fields until UnloadThenLoad reads it, so a second Load before
        // then replaces the first.
        SceneManager.LoadSceneAsync(C.SceneLoaderIndex, LoadSceneMode.Additive);
    }

    public void FadedIn()
    {
        StartCoroutine(UnloadThenLoad());
    }

    public void FadedOut()
    {
        SceneManager.UnloadSceneAsync(C.SceneLoaderIndex);
    }

    private void Awake()
    {
        _instance = this;
        _animator = GetComponent<Animator>();
    }

    private void Start()
    {
        _animator.SetTrigger("FadeIn");
    }

    private IEnumerator UnloadThenLoad()
    {
        var unloadOps = new List<AsyncOperation>();
        // Every unload is started before any is awaited, so they run together.
        for (int i = SceneManager.sceneCount - 1; i != -1; --i)
        {
            var scene = SceneManager.GetSceneAt(i);
            if (scene.buildIndex != C.SceneLoaderIndex)
            {
                unloadOps.Add(SceneManager.UnloadSceneAsync(scene, UnloadSceneOptions.UnloadAllEmbeddedSceneObjects));
            }
        }
        foreach (var op in unloadOps)
        {
            yield return op;
        }

        // Unload assets not needed by loadingScene
        var bundlesToBeLoaded = new HashSet<string>(new[] { _sceneToLoad.SceneBundle });
        bundlesToBeLoaded.UnionWith(_sceneToLoad.Bundles);
        if (!(_objectsToLoad is null))
        {
            bundlesToBeLoaded.UnionWith(_objectsToLoad.Select(d => d.Bundle));
        }

        // Keys are copied so entries can be removed while looping; bundles already loaded leave
        // the to-load set, others are unloaded along with their loaded objects.
        foreach (string bundle in _loadedBundles.Keys.ToArray())
        {
            if (bundlesToBeLoaded.Contains(bundle))
            {
                bundlesToBeLoaded.Remove(bundle);
            }
            else
            {
                _loadedBundles[bundle].Unload(true);
                _loadedBundles.Remove(bundle);
            }
        }

        // All bundle loads start before the first is awaited.
        var reqs = bundlesToBeLoaded.Aggregate(new Dictionary<string, AssetBundleCreateRequest>(), (d, bundle) =>
        {
            d[bundle] = AssetBundle.LoadFromFileAsync(Path.Combine(C.AssetBundlePath, bundle));
            return d;
        });
        foreach (var req in reqs)
        {
            yield return req.Value;
            _loadedBundles[req.Key] = req.Value.assetBundle;
        }

        // Load assets from non-scene bundles
        var assetLoadOps = reqs
            .Where(d => d.Key != _sceneToLoad.SceneBundle)
            .Select(d => d.Value.assetBundle.LoadAllAssetsAsync());
        foreach (var op in assetLoadOps)
        {
            yield return op;
        }

        // With no objects, prefabs becomes null; a repeated key keeps the last asset.
        GameController.prefabs = _objectsToLoad is null ? null : _objectsToLoad.Aggregate(new Dictionary<string, GameObject>(), (d, p) =>
        {
            d[p.key] = _loadedBundles[p.Bundle].LoadAsset<GameObject>(p.LocalId);
            return d;
        });

        // Load scene
        var sceneBundle = _loadedBundles[_sceneToLoad.SceneBundle];
        // Only the first scene path in the scene bundle is loaded.
        string scenePath = sceneBundle.GetAllScenePaths()[0];
        yield return SceneManager.LoadSceneAsync(scenePath, LoadSceneMode.Additive);
        // Made active so objects created afterwards land in the new scene rather than the loader
        // scene.
        SceneManager.SetActiveScene(SceneManager.GetSceneByPath(scenePath));

        _animator.SetTrigger("FadeOut");
    }
}
