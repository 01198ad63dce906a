using System.Collections.Generic;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Unity keeps scenes as editor assets; here each scene is built from the root prefabs that
    /// the views list for it (Views.SceneRoots), instantiated in that order and named as listed.
    /// </summary>
    public static class Scenes
    {
        public const string Loader = "LoaderScene";

        public static void RegisterAll()
        {
            Register(Loader, Views.LoaderKey);
            Register(VersionConfig.SCENE_MAIN_MENU_NAME, VersionConfig.SCENE_MAIN_MENU_NAME);
            Register(VersionConfig.SCENE_GAME_1010_NAME, VersionConfig.SCENE_GAME_1010_NAME);
            Register(VersionConfig.SCENE_GAME_HEX_NAME, VersionConfig.SCENE_GAME_HEX_NAME);
        }

        static void Register(string sceneName, string sceneKey)
        {
            StandIn.RegisterScene(sceneName, () => Build(sceneKey));
        }

        static void Build(string sceneKey)
        {
            List<string> roots;
            if (!Views.SceneRoots.TryGetValue(sceneKey, out roots))
            {
                Debug.LogWarning("Scene " + sceneKey + " has no roots");
                return;
            }
            foreach (var path in roots)
            {
                var prefab = Resources.Load<GameObject>(path);
                if (prefab == null)
                {
                    Debug.LogWarning("Scene root " + path + " is not registered");
                    continue;
                }
                var root = Object.Instantiate(prefab);
                root.name = path.Substring(path.LastIndexOf('/') + 1);
            }
        }
    }
}
