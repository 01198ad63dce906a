using System.Collections.Generic;
using System.Reflection;
using JALBEVIK;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The loader scene: the camera that starts the game, the background, and the services that
/// DontDestroyOnLoad keeps for the whole session. Also the game scenes' ObjectPooler, whose
/// pools come from the "Pool/tag" prefabs that the square views register.
/// </summary>
public static partial class Views
{
    /// <summary>
    /// The pools the game spawns from, each built from the prefab "Pool/tag" when registered.
    /// </summary>
    public static readonly string[] PoolTags =
    {
        "star", "particle_clear_tile", "particle_star_explosion", "particle_clear_tile_continue",
        "hint_delete", "hint_make_small", "hint_rotate", "text_subtract_star"
    };

    /// <summary>
    /// Instances made up front per pool; a pool grows by one when all are in use.
    /// </summary>
    public const int PoolSize = 10;

    static void RegisterLoader()
    {
        SceneRoot(LoaderKey, "Main Camera", BuildLoaderCamera);
        SceneRoot(LoaderKey, "background", BuildBackground);
        SceneRoot(LoaderKey, "GlobalServices", BuildGlobalServices);
        SceneRoot(LoaderKey, "AudioManager", BuildAudioManager);
        SceneRoot(LoaderKey, "FirebaseRemoteConfig", () => Service<FirebaseRemoteConfig>("FirebaseRemoteConfig"));
        SceneRoot(LoaderKey, "ThemeModeController", () => Service<ThemeModeController>("ThemeModeController"));
        SceneRoot(LoaderKey, "QuestTimeManager", BuildQuestTimeManager);
        SceneRoot(LoaderKey, "CanvasDebug", BuildCanvasDebug);

        // ObjectPooler is not kept across scenes; both games spawn from it (the hex game for its
        // quest panel's tiles).
        SceneRoot(VersionConfig.SCENE_GAME_1010_NAME, "ObjectPooler", BuildObjectPooler);
        SceneRoot(VersionConfig.SCENE_GAME_HEX_NAME, "ObjectPooler", BuildObjectPooler);
    }

    static GameObject Service<T>(string name) where T : Component
    {
        var go = ViewKit.Child(null, name);
        ViewKit.Add<T>(go);
        return go;
    }

    static GameObject BuildLoaderCamera()
    {
        var go = ViewKit.Child(null, "Main Camera");
        ViewKit.AddCamera(go);
        ViewKit.Add<MainCameraLoadScene>(go);
        return go;
    }

    static GameObject BuildBackground()
    {
        // Found by name and hidden by MainCameraLoadScene (in the menu by CanvasMainMenu.Start) when
        // the colour background is used.
        var go = ViewKit.Child(null, "background");
        ViewKit.AddSprite(go);
        return go;
    }

    /// <summary>
    /// GlobalServices with the ads, purchase and rate services it holds on the same object (so
    /// they are kept with it), its background particles, and its prefab slots loaded from
    /// "Prefab/FieldNameInPascal" (null while that prefab is not registered).
    /// The slots are read when this prefab is first built, as the loader scene is built.
    /// </summary>
    static GameObject BuildGlobalServices()
    {
        var go = ViewKit.Child(null, "GlobalServices");
        var services = ViewKit.Add<GlobalServices>(go);
        services.admob = ViewKit.Add<GoogleMobileAdsDemoScript>(go);
        services.inAppPurchaser = ViewKit.Add<Purchaser>(go);
        services.rateManager = ViewKit.Add<RateManager>(go);
        services.particleBackground = ViewKit.AddParticles(go, "ParticleBackground").gameObject;
        services.animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        services.canvasTutorialPrefab = Utilities.LoadPrefab("Prefab/CanvasTutorialPrefab");
        services.canvasShop = Utilities.LoadPrefab("Prefab/CanvasShop");
        services.canvasQuest = Utilities.LoadPrefab(CanvasQuestPath);
        services.canvasSpinWheel = Utilities.LoadPrefab(CanvasSpinWheelPath);
        services.canvasQuestCompleted = Utilities.LoadPrefab(CanvasQuestCompletedPath);
        services.canvasRankingNotification = Utilities.LoadPrefab(CanvasRankingNotificationPath);
        services.canvasUseItem = Utilities.LoadPrefab(CanvasUseItemPath);
        services.canvasLevelCompleted = Utilities.LoadPrefab(CanvasLevelCompletedPath);
        services.tutorialNewControllerPrefab = Utilities.LoadPrefab("Prefab/TutorialNewControllerPrefab").GetComponent<TutorialNewController>();
        // canvasDailyIntroPrefab, canvasDailyGameOverPrefab and canvasDailyWonPrefab stay empty:
        // GlobalServices.Start loads them from their own Resources paths. The slots that nothing
        // reads or opens (canvasLeaves, spriteAtlasSquare, canvasQuestCompleted2, animationCurve2,
        // canvasExitGamePrefab, tutorialNewControllerHatPrefab) stay empty too.
        return go;
    }

    /// <summary>
    /// Found by name. The effects source is the one with playOnAwake off, the music source the one
    /// with it on; the bird song plays from a child source. Every clip is a placeholder named
    /// after its field, and each clip list holds ten.
    /// </summary>
    static GameObject BuildAudioManager()
    {
        var go = ViewKit.Child(null, "AudioManager");
        var effects = ViewKit.Add<AudioSource>(go);
        effects.playOnAwake = false;
        var music = ViewKit.Add<AudioSource>(go);
        music.playOnAwake = true;
        music.loop = true;
        var manager = ViewKit.Add<AudioManager>(go);
        manager.audioSource = effects;
        manager.audioBirdSing = ViewKit.Add<AudioSource>(ViewKit.Child(go, "BirdSing"));
        manager.audioBirdSing.playOnAwake = false;

        foreach (var field in typeof(AudioManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.FieldType == typeof(AudioClip))
            {
                field.SetValue(manager, Clip(field.Name));
            }
            else if (field.FieldType == typeof(AudioClip[]))
            {
                var clips = new AudioClip[10];
                for (int i = 0; i < clips.Length; i++)
                {
                    clips[i] = Clip(field.Name + "_" + i);
                }
                field.SetValue(manager, clips);
            }
        }
        music.clip = manager.musicBackground;
        return go;
    }

    static AudioClip Clip(string name)
    {
        return Resources.Load<AudioClip>("Sounds/" + name);
    }

    static GameObject BuildQuestTimeManager()
    {
        var go = ViewKit.Child(null, "QuestTimeManager");
        var manager = ViewKit.Add<QuestTimeManager>(go);
        manager.OnQuest1Active = new UnityEvent();
        manager.OnQuest2Active = new UnityEvent();
        manager.OnQuest3Active = new UnityEvent();
        manager.OnQuest1Deactive = new UnityEvent();
        manager.OnQuest2Deactive = new UnityEvent();
        manager.OnQuest3Deactive = new UnityEvent();
        return go;
    }

    static GameObject BuildCanvasDebug()
    {
        // Found by name "CanvasDebug".
        var canvas = ViewKit.NewCanvas("CanvasDebug", RenderMode.ScreenSpaceOverlay, 100);
        var go = canvas.gameObject;
        var debug = ViewKit.Add<CanvasDebug>(go);
        debug.textDebug = ViewKit.AddText(go, "TextDebug", "");
        ViewKit.AddButton(go, "ButtonClose", debug, "CloseCanvas", "X");

        // The Lunar console's inspector actions, registered while they live when the console's
        // actions are enabled (kept with CanvasDebug).
        var lunar = ViewKit.Child(go, "LunarConsoleActions");
        var actions = ViewKit.Add<LunarConsolePluginInternal.LunarConsoleLegacyActions>(lunar);
        var close = new LunarConsolePluginInternal.LunarConsoleLegacyAction("Close debug canvas");
        close.calls.AddPersistentListener(debug, "CloseCanvas");
        ViewKit.SetSerialized(actions, "m_actions", new List<LunarConsolePluginInternal.LunarConsoleLegacyAction> { close });
        return go;
    }

    static GameObject BuildObjectPooler()
    {
        var go = ViewKit.Child(null, "ObjectPooler");
        var pooler = ViewKit.Add<ObjectPooler>(go);
        pooler.pools = new List<ObjectPooler.Pool>();
        foreach (var tag in PoolTags)
        {
            var prefab = Utilities.LoadPrefab("Pool/" + tag);
            if (prefab == null)
            {
                continue;
            }
            var pool = new ObjectPooler.Pool();
            pool.tag = tag;
            pool.prefab = prefab;
            pool.size = PoolSize;
            pooler.pools.Add(pool);
        }
        return go;
    }
}
