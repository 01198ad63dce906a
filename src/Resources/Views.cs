using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The views: prefabs built in code, registered under the paths that Resources.Load uses, and
/// the root objects of each scene. Each group lives in its own file (ViewsLoader, ViewsMenu,
/// ViewsSquare, ViewsHex, ViewsScreens).
/// </summary>
public static partial class Views
{
    /// <summary>
    /// Scene key of the loader scene; its roots are registered under "Scenes/Loader/...".
    /// </summary>
    public const string LoaderKey = "Loader";

    /// <summary>
    /// Scene key to the Resources paths of that scene's root prefabs, in the order the scene
    /// instantiates them. The key is LoaderKey for the loader and the scene name (VersionConfig)
    /// for the others.
    /// </summary>
    public static readonly Dictionary<string, List<string>> SceneRoots = new Dictionary<string, List<string>>();

    public static void RegisterAll()
    {
        SceneRoots.Clear();
        RegisterLoader();
        RegisterMenu();
        RegisterSquare();
        RegisterHex();
        RegisterScreens();
    }

    static partial void RegisterMenu();
    static partial void RegisterSquare();
    static partial void RegisterHex();
    static partial void RegisterScreens();

    /// <summary>
    /// Registers a prefab under that Resources path.
    /// </summary>
    public static void Prefab(string path, Func<GameObject> build)
    {
        StandIn.RegisterPrefab(path, build);
    }

    /// <summary>
    /// Registers the prefab of a scene root under "Scenes/sceneKey/rootName" and appends it to
    /// that scene's roots. The scene names the instance rootName.
    /// </summary>
    public static void SceneRoot(string sceneKey, string rootName, Func<GameObject> build)
    {
        var path = "Scenes/" + sceneKey + "/" + rootName;
        Prefab(path, build);
        List<string> roots;
        if (!SceneRoots.TryGetValue(sceneKey, out roots))
        {
            roots = new List<string>();
            SceneRoots[sceneKey] = roots;
        }
        roots.Add(path);
    }
}
