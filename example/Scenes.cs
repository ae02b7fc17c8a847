// The engine's part that its scene files and asset folders play: builds each scene from code, with
// the objects the scripts look up by name and the components with their public fields set, and
// registers a blank placeholder for each asset the code loads. No art: names and components only.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// These three prefabs are set only by RegisterAssets and read by the scene builders, so
    /// Register has to run before any Build.
    /// </summary>
    private static GameObject s_gameLogicPrefab;
    private static GameObject s_iconPrefab;
    private static GameObject s_menuBallPrefab;

    /// <summary>Registers the assets and makes the engine build scenes with Build.</summary>
    public static void Register()
    {
        RegisterAssets();
        // Build is installed only after the assets are registered, so no scene can be built while
        // the prefab fields are still null.
        Engine.SceneBuilder = Build;
    }

    public static void Build(string name)
    {
        int number;
        if (name == "Loading")
        {
            Loading();
        }
        else if (name == "Frontend")
        {
            Frontend();
        }
        else if (name == "LevelEditor")
        {
            Editor();
        }
        else if (int.TryParse(name, out number) && number >= 1 && number <= GameManager.NUMBER_OF_LEVELS)
        {
            // The number check accepts 1 to NUMBER_OF_LEVELS, but the original string is passed
            // on. "07" therefore builds a level that looks for a saved level named "07", not "7".
            // Names such as "0", "25" or "Level1" only log an error.
            NumberedLevel(name);
        }
        else
        {
            Debug.LogError("No scene named " + name);
        }
    }

    // ---- scenes ---------------------------------------------------------------------------------

    private static void Loading()
    {
        GameObject bounds = Make("Bounds", null);
        // The Bounds object sits at height 20 and is handed to the loading screen.
        bounds.transform.position = new Vector3(0, 20, 0);
        LoadingScreen screen = Make("LoadingScreen", null).AddComponent<LoadingScreen>();
        screen.boundsObject = bounds;
        // Tagging the camera "MainCamera" lets Unity's Camera.main find it.
        Camera("MainCamera", new Vector3(0, 10, -25)).tag = "MainCamera";
    }

    private static void Frontend()
    {
        // Persistent checks by name first, so loading the frontend again does not make second
        // copies.
        Persistent();
        GameObject camera = Camera("MainCameraPerspective", new Vector3(0, 10, -25));
        camera.tag = "MainCamera";
        GameObject bounds = Make("Bounds", null);
        bounds.transform.position = new Vector3(0, 20, 0);
        InGameAlert alert = Make("InGameAlert", null).AddComponent<InGameAlert>();
        FlagWorld();
        Flag("Flag", null);

        MainMenuTitle menu = Make("MainMenu", null).AddComponent<MainMenuTitle>();
        menu.alertObject = alert;
        menu.boundsObject = bounds;
        menu.ballObjectToSpawn = s_menuBallPrefab;
        menu.thisMetalGUISkin = Skin("MetalSkin");
        menu.thisMetalGUISkinFrontEnd = Skin("MetalSkinFrontEnd");
        // The clip is loaded from the same path that RegisterAssets registered it under.
        menu.titleMusic = (AudioClip)Resources.Load("Music/Title", typeof(AudioClip));
        menu.PadLock = Texture("PadLock");
        // These icons go through Resources under "Icons/". DPADV is a fresh texture instead,
        // because "OUYA_DPAD_VERT" is not in the registered icon list.
        menu.O = Icon("OUYA_O");
        menu.U = Icon("OUYA_U");
        menu.Y = Icon("OUYA_Y");
        menu.A = Icon("OUYA_A");
        menu.DPADL = Icon("OUYA_DPAD_LEFT");
        menu.DPADR = Icon("OUYA_DPAD_RIGHT");
        menu.DPADH = Icon("OUYA_DPAD_HORIZ");
        menu.DPADV = Texture("OUYA_DPAD_VERT");
        menu.DPAD = Icon("OUYA_DPAD");
    }

    private static void Editor()
    {
        Persistent();
        GameObject editorCamera = Camera("EditorCamera", new Vector3(0, 12, -12));
        editorCamera.tag = "MainCamera";
        // The editor camera is orthographic with half-height 10 and looks down at 45 degrees from
        // (0, 12, -12).
        editorCamera.camera.orthographic = true;
        editorCamera.camera.orthographicSize = 10;
        editorCamera.transform.rotation = Quaternion.Euler(45, 0, 0);
        editorCamera.AddComponent<LazyFollowBall>();
        // LocationCamera looks from straight above at height 30. Both it and the screenshot camera
        // are orthographic but keep their default size.
        Camera("LocationCamera", new Vector3(0, 30, 0)).camera.orthographic = true;
        Camera("ScreenshotCamera", new Vector3(0, 12, -12)).camera.orthographic = true;
        GameObject preview = Camera("PreviewCameraPerspective", new Vector3(0, 15, -15));
        preview.AddComponent<BlurEffect>();
        GameObject main = GameCamera();

        // These markers need only a renderer. FloorIndicator must exist before the editor is set
        // up, because it is fetched by name below.
        foreach (string name in new string[] { "StartPositionMarker", "EndPositionMarker", "Selector", "FloorIndicator" })
        {
            Make(name, null).AddComponent<MeshRenderer>();
        }
        Make("SizeCube", null).AddComponent<MeshRenderer>();
        // Empty parent objects that scripts look up by name.
        foreach (string name in new string[] { "Level", "LevelRB", "Pickups", "Machines", "Platforms", "Directional light", "Daylight Water" })
        {
            Make(name, null);
        }
        FlagWorld();

        LevelEditor editor = Make("Editor", null).AddComponent<LevelEditor>();
        editor.thisMetalGUISkin = Skin("MetalSkin");
        editor.gameLogicObject = s_gameLogicPrefab;
        editor.iconObject = s_iconPrefab;
        editor.machineIcon = Texture("MachineIcon");
        editor.platformIcon = Texture("PlatformIcon");
        editor.rigidBodyIcon = Texture("RigidBodyIcon");
        // A 64 by 64 render texture with a 24-bit depth buffer.
        editor.m_levelTexture = new RenderTexture(64, 64, 24);
        editor.previewCameraPerspective = preview;
        editor.mainCameraPerspective = main;
        // GameObject.Find returns the FloorIndicator made above; with that step gone the field
        // would be null.
        editor.groundIndicatorPrefab = GameObject.Find("FloorIndicator");
    }

    /// <summary>
    /// A numbered level: its LevelSpawner builds the local level saved under the scene's number as
    /// its name, else a blank level.
    /// </summary>
    private static void NumberedLevel(string name)
    {
        Persistent();
        foreach (string parent in new string[] { "Level", "LevelRB", "Pickups", "Machines", "Platforms" })
        {
            Make(parent, null);
        }
        GameObject preview = Camera("PreviewCameraPerspective", new Vector3(0, 15, -15));
        preview.AddComponent<BlurEffect>();
        GameObject main = GameCamera();
        FlagWorld();

        LevelSpawner spawner = Make("LevelSpawner", null).AddComponent<LevelSpawner>();
        // A blank level stays in place when no saved level has this scene's name.
        spawner.currentLevel = new Level();
        // The editor's level folder: the one under the data folder that holds "Levels".
        string[] folders = Directory.Exists(Application.persistentDataPath) ? Directory.GetDirectories(Application.persistentDataPath) : new string[0];
        // A missing data folder gives an empty list, so the blank level is kept.
        foreach (string folder in folders)
        {
            if (!Directory.Exists(Path.Combine(folder, "Levels")))
            {
                continue;
            }
            // CheckForLevelFolder points GameManager's level folder at this subfolder's Levels,
            // and that setting is left at the last matching folder once the loop ends. LoadLevels
            // then reads the folder's XML files in sorted path order.
            GameManager.CheckForLevelFolder(Path.GetFileName(folder));
            GameManager.LoadLevels();
            // There is no break, so the last level with a matching name wins, including one found
            // in a later folder.
            foreach (Level level in GameManager.levelList)
            {
                if (level.levelName == name)
                {
                    spawner.currentLevel = level;
                }
            }
        }

        // Instantiate gives the copy a "(Clone)" suffix, so it is renamed to "GameLogic" to be
        // found by that name.
        GameObject logicObject = (GameObject)Object.Instantiate(s_gameLogicPrefab);
        logicObject.name = "GameLogic";
        // GameLogic sits on the "Player" child of the prefab, so GetComponentInChildren is needed
        // instead of GetComponent.
        GameLogic logic = logicObject.GetComponentInChildren<GameLogic>();
        logic.levelSpawner = true;
        logic.levelSpawnerObject = spawner;
        logic.PreviewCameraPerspective = preview.camera;
        logic.MainCameraPerspective = main.camera;
        // logic.transform is the Player's transform, so the camera follows the ball and focuses on
        // it.
        main.GetComponent<LazyFollowBall>().followTarget = logic.transform;
        main.GetComponent<DepthOfField>().objectFocus = logic.transform;
    }

    // ---- scene parts ----------------------------------------------------------------------------

    /// <summary>The coroutine handler and the console SDK's object, kept across scenes.</summary>
    private static void Persistent()
    {
        // Both objects are looked up by name first, so building several scenes in a row leaves one
        // of each.
        if (GameObject.Find("CoroutineHandler") == null)
        {
            Make("CoroutineHandler", null).AddComponent<CoroutineHandler>();
        }
        if (GameObject.Find("OuyaGameObject") == null)
        {
            GameObject sdk = Make("OuyaGameObject", null);
            // The SDK object gets one purchasable ID and is marked to survive scene loads.
            sdk.AddComponent<OuyaGameObject>().Purchasables = new string[] { "MW1_UnlockPremiumLevelsAndEditor" };
            Object.DontDestroyOnLoad(sdk);
        }
    }

    private static GameObject GameCamera()
    {
        // The game camera starts closer than the frontend camera, at (0, 6, -8). NumberedLevel
        // later sets its follow and focus targets.
        GameObject main = Camera("MainCameraPerspective", new Vector3(0, 6, -8));
        main.tag = "MainCamera";
        main.AddComponent<LazyFollowBall>();
        main.AddComponent<DepthOfField>();
        return main;
    }

    private static void FlagWorld()
    {
        WorldFlagMain flags = Make("WorldFlagMain", null).AddComponent<WorldFlagMain>();
        // Eleven sheet textures are made, named "FlagSheet0" to "FlagSheet10".
        flags.textures = new Texture[11];
        for (int i = 0; i < flags.textures.Length; i++)
        {
            flags.textures[i] = Texture("FlagSheet" + i);
        }
        // One animation text that holds two empty shapes.
        flags.animationsToLoad = new TextAsset[] { new TextAsset("<animation><shape/><shape/></animation>") };
    }

    private static GameObject Flag(string name, Transform parent)
    {
        GameObject flag = Make(name, parent);
        flag.AddComponent<MeshRenderer>();
        flag.AddComponent<WorldFlagTexturizer>();
        return flag;
    }

    private static GameObject Camera(string name, Vector3 position)
    {
        GameObject go = Make(name, null);
        go.AddComponent<Camera>();
        go.transform.position = position;
        return go;
    }

    private static GameObject Make(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        // A null parent leaves the object at the root of the scene.
        go.transform.parent = parent;
        return go;
    }

    private static GameObject Solid(string name, Transform parent, Vector3 size)
    {
        GameObject go = Make(name, parent);
        // Solid objects get a box collider of the given size together with a renderer.
        go.AddComponent<BoxCollider>().size = size;
        go.AddComponent<MeshRenderer>();
        return go;
    }

    private static Texture2D Texture(string name)
    {
        // A blank 32 by 32 texture that carries only its name.
        Texture2D texture = new Texture2D(32, 32);
        texture.name = name;
        return texture;
    }

    private static Texture Icon(string name)
    {
        // This goes through Resources, so the name must be one that RegisterAssets registered
        // under "Icons/"; Resources.Load gives null for any other name.
        return (Texture)Resources.Load("Icons/" + name, typeof(Texture));
    }

    private static GUISkin Skin(string name)
    {
        GUISkin skin = new GUISkin();
        skin.name = name;
        return skin;
    }

    /// <summary>
    /// Returns the same asset, so a name can be set inside an Asset call.
    /// </summary>
    private static T Named<T>(T asset, string name) where T : Object
    {
        asset.name = name;
        return asset;
    }

    private static void Asset(string path, Object asset)
    {
        Engine.AddAsset(path, asset);
    }

    // ---- assets ---------------------------------------------------------------------------------

    private static void RegisterAssets()
    {
        foreach (string block in new string[] { "Cube", "CubeGrass", "CubeIce" })
        {
            // Each block is a unit cube registered under "Blocks/".
            Asset("Blocks/" + block, Solid(block, null, Vector3.one));
        }
        foreach (string material in new string[] { "SparklyMarble", "ShinyMarble" })
        {
            Asset("Materials/" + material, Named(new Material(Shader.Find("Diffuse")), material));
        }

        // The hierarchy is PickupScore, then Score (TextMesh and ScoreFloat), then ScoreShadow
        // (TextMesh). All three pickups share this one prefab.
        GameObject score = Make("PickupScore", null);
        GameObject scoreText = Make("Score", score.transform);
        scoreText.AddComponent<TextMesh>();
        scoreText.AddComponent<ScoreFloat>();
        Make("ScoreShadow", scoreText.transform).AddComponent<TextMesh>();
        Asset("Prefabs/PickupScore", score);
        // Each pickup gets a different score value: 50, 100 and 200.
        Pickup("GoldDiamond", 50, score);
        Pickup("GreenDiamond", 100, score);
        Pickup("Ruby", 200, score);

        GameObject point = Make("Point", null);
        point.AddComponent<MeshRenderer>();
        point.AddComponent<TextMesh>();
        Asset("Pointers/Point", point);

        Machines();

        foreach (string portal in new string[] { "PortalRed", "PortalBlue" })
        {
            // A thin trigger box, 1 by 1 by 0.2, with its center moved to z 0.5, so the trigger
            // spans local z from 0.4 to 0.6.
            GameObject end = Solid(portal, null, new Vector3(1, 1, 0.2f));
            end.collider.isTrigger = true;
            end.GetComponent<BoxCollider>().center = new Vector3(0, 0, 0.5f);
            // The "Mirror" child carries the MirrorReflection component.
            Make("Mirror", end.transform).AddComponent<MirrorReflection>();
            Asset("Portals/" + portal, end);
        }

        foreach (string music in new string[] { "Title", "Marbles", "Sunny" })
        {
            Asset("Music/" + music, Named(new AudioClip(), music));
        }
        foreach (string sound in new string[] { "Hit1", "Hit2", "Hit3", "Hit4", "Hit5", "Hit6", "Explosion", "Pop", "BigPop", "Gem", "Win", "Fail" })
        {
            Asset("Sounds/" + sound, Named(new AudioClip(), sound));
        }
        Asset("mainFont", Named(new Font(), "mainFont"));
        Asset("mainFontSmall", Named(new Font(), "mainFontSmall"));
        // The list includes R1 and LS, which the frontend does not use, and leaves out DPAD_VERT.
        foreach (string icon in new string[] { "OUYA_O", "OUYA_U", "OUYA_Y", "OUYA_A", "OUYA_R1", "OUYA_DPAD", "OUYA_DPAD_HORIZ", "OUYA_DPAD_LEFT", "OUYA_DPAD_RIGHT", "OUYA_LS" })
        {
            Asset("Icons/" + icon, Texture(icon));
        }
        Asset("UI/PauseIcon", Texture("PauseIcon"));
        // Each level gets four thumbnails, one plain and three with stars, which makes 96 for 24
        // levels. For level 7, "LevelThumbnailsLarge/7_2Stars" is a texture named "7_2Stars".
        for (int i = 1; i <= GameManager.NUMBER_OF_LEVELS; i++)
        {
            foreach (string suffix in new string[] { "", "_1Star", "_2Stars", "_3Stars" })
            {
                Asset("LevelThumbnailsLarge/" + i + suffix, Texture(i + suffix));
            }
        }
        foreach (string effect in new string[] { "ConfettiCirclesPS", "ConfettiDiamondsPS", "ConfettiStarPS", "Fireworks/Fireworks", "FireworksAudio" })
        {
            // The object takes the part of the path after the last '/': "Fireworks/Fireworks"
            // gives "Fireworks". With no slash, LastIndexOf gives -1, so the whole path is used.
            Asset(effect, Make(effect.Substring(effect.LastIndexOf('/') + 1), null));
        }
        Asset("3DMaterial/stereo3DMat", Named(new Material(Shader.Find("Stereo3D")), "stereo3DMat"));

        // The icon prefab is kept in a field for the editor and also registered as an asset.
        s_iconPrefab = Make("Icon", null);
        s_iconPrefab.AddComponent<GUITexture>();
        s_iconPrefab.AddComponent<Icon>();
        Asset("Prefabs/Icon", s_iconPrefab);

        // The menu ball prefab has physics and a SuicidePill component, and the frontend spawns
        // it.
        s_menuBallPrefab = Make("Ball", null);
        s_menuBallPrefab.AddComponent<SphereCollider>();
        s_menuBallPrefab.AddComponent<Rigidbody>();
        s_menuBallPrefab.AddComponent<MeshRenderer>();
        s_menuBallPrefab.AddComponent<SuicidePill>();
        Asset("Prefabs/Ball", s_menuBallPrefab);

        // The GameLogic prefab is built last. Both numbered levels and the editor use it through
        // the field.
        s_gameLogicPrefab = GameLogicPrefab();
        Asset("Prefabs/GameLogic", s_gameLogicPrefab);
    }

    private static void Pickup(string name, int score, GameObject scorePrefab)
    {
        GameObject pickup = Make(name, null);
        // The pickup's trigger is a MeshCollider, and its renderer sits on the "Visual" child.
        pickup.AddComponent<MeshCollider>().isTrigger = true;
        Pickup component = pickup.AddComponent<Pickup>();
        component.scoreForPickup = score;
        component.scoreObject = scorePrefab;
        GameObject visual = Make("Visual", pickup.transform);
        visual.AddComponent<MeshRenderer>();
        component.visualObject = visual.transform;
        Asset("Pickups/" + name, pickup);
    }

    private static void Machines()
    {
        GameObject saw = Make("SawBlade", null);
        SawBlade sawBlade = saw.AddComponent<SawBlade>();
        // The hierarchy is SawBlade, then SawRig, then Saw, and the Saw holds the trigger sphere
        // and the SawPoint component.
        GameObject rig = Make("SawRig", saw.transform);
        GameObject blade = Make("Saw", rig.transform);
        blade.AddComponent<SphereCollider>().isTrigger = true;
        blade.AddComponent<MeshRenderer>();
        blade.AddComponent<SawPoint>();
        sawBlade.sawRig = rig;
        sawBlade.sawObject = blade;
        Asset("Machines/SawBlade", saw);

        GameObject section = Solid("TreadmillSection", null, Vector3.one);
        // Each treadmill section is a kinematic solid cube, and the visuals are a separate prefab.
        // The controller holds both.
        section.AddComponent<Rigidbody>().isKinematic = true;
        Asset("Prefabs/TreadmillSection", section);
        GameObject visuals = Make("TreadmillSectionVisuals", null);
        visuals.AddComponent<MeshRenderer>();
        Treadmill belt = visuals.AddComponent<Treadmill>();
        belt.visualElement = visuals.transform;
        Asset("Prefabs/TreadmillSectionVisuals", visuals);
        GameObject treadmill = Make("TreadmillController", null);
        TreadmillController controller = treadmill.AddComponent<TreadmillController>();
        controller.treadmillSection = section;
        controller.treadmillSectionVisuals = visuals;
        Asset("Machines/TreadmillController", treadmill);

        GameObject door = Make("RevolvingDoor", null);
        door.AddComponent<RevolvingDoor>();
        // The two panels are crossed: one is 3 units wide along X, the other 3 units along Z.
        Solid("DoorPanel", door.transform, new Vector3(3, 1, 0.2f));
        Solid("DoorPanelCross", door.transform, new Vector3(0.2f, 1, 3));
        Asset("Machines/RevolvingDoor", door);
    }

    /// <summary>
    /// The game logic prefab: the ball "Player" with GameLogic and BallInput, the HUD texts that
    /// GameLogic names, and the finish line trigger.
    /// </summary>
    private static GameObject GameLogicPrefab()
    {
        GameObject root = Make("GameLogic", null);
        // The Player is made with Flag, so it also gets a renderer and a WorldFlagTexturizer.
        GameObject player = Flag("Player", root.transform);
        player.AddComponent<SphereCollider>();
        player.AddComponent<Rigidbody>();
        GameLogic logic = player.AddComponent<GameLogic>();
        player.AddComponent<BallInput>();
        logic.thisMetalGUISkinFrontEnd = Skin("MetalSkinFrontEnd");
        logic.glasses = Texture("Glasses");

        // Each call returns the main text and writes its shadow through the out parameter into the
        // matching shadow field.
        logic.LevelText = Text(root, "LevelText", string.Empty, false, out logic.LevelTextShadow);
        logic.LevelFinishedText = Text(root, "LevelFinishedText", "Level Complete!", false, out logic.LevelFinishedTextShadow);
        logic.BallOutText = Text(root, "BallOutText", "Ball Out!", false, out logic.BallOutTextShadow);
        logic.TimeText = Text(root, "TimeText", string.Empty, false, out logic.TimeTextShadow);
        logic.ParText = Text(root, "ParText", string.Empty, false, out logic.ParTextShadow);
        logic.ScoreString = Text(root, "ScoreString", string.Empty, false, out logic.ScoreStringShadow);
        logic.HiScoreText = Text(root, "HiScoreText", string.Empty, false, out logic.HiScoreTextShadow);
        logic.HelpText = Text(root, "HelpText", "Arrow keys roll, Space jumps, Shift brakes, Backspace resets, Escape pauses", false, out logic.HelpTextShadow);
        // HelpHint is the only HUD text that starts active.
        logic.HelpHint = Text(root, "HelpHint", "H - Help", true, out logic.HelpHintShadow);
        logic.LevelControls = Text(root, "LevelControls", string.Empty, false, out logic.LevelControlsShadow);
        logic.LevelLOCKED = Text(root, "LevelLOCKED", "LOCKED", false, out logic.LevelLOCKEDShadow);

        // The finish line is a trigger box of default size under the root.
        Make("FinishLine", root.transform).AddComponent<BoxCollider>().isTrigger = true;
        return root;
    }

    private static GUIText Text(GameObject root, string name, string text, bool active, out GUIText shadow)
    {
        GUIText[] pair = new GUIText[2];
        foreach (string part in new string[] { name, name + "Shadow" })
        {
            GameObject go = Make(part, root.transform);
            go.active = active;
            GUIText guiText = go.AddComponent<GUIText>();
            guiText.text = text;
            // The first pass fills slot 0, and the second pass finds slot 0 set and fills slot 1.
            // Both texts get the same string and active state, and both sit directly under the
            // root.
            pair[pair[0] == null ? 0 : 1] = guiText;
        }
        shadow = pair[1];
        return pair[0];
    }
}
