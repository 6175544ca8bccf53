/*
 * Register maps each scene name to a builder method; Level1 and Level2 share one builder and so
 * one layout. Builders create objects through Make, Button and Box, then fill private serialized
 * fields through Set, chaining the calls because Set returns the component. Menu also creates the
 * Managers object whose SingletonBehaviour components persist across loads. Level lays out the key
 * and slot panel, the obstacles along the x axis, the player, the camera and the pause panel.
 */
using System;
using System.Linq;
using System.Reflection;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

// The build list: each scene built from the game's own components, with their serialized fields set as a
// saved scene holds them. Placeholder art: blank sprites and silent clips named after what they stand for.
public static class Scenes
{
    /// <summary>
    /// Each layer is used both as an object's layer number and as a mask bit. 1 &lt;&lt; 6 is 64,
    /// so the player's ground mask matches Ground, Door and Platform, and 1 &lt;&lt; 7 (128)
    /// matches Ladder.
    /// </summary>
    private const int GROUND_LAYER = 6;
    private const int LADDER_LAYER = 7;

    public static void Register()
    {
        Engine.Scenes["Menu"] = Menu;
        Engine.Scenes["Level1"] = Level;
        Engine.Scenes["Level2"] = Level;
        Engine.Scenes["GameCompleteScreen"] = GameComplete;
    }

    private static void Menu()
    {
        // When Menu is built again, each SingletonBehaviour here finds its instance still set and
        // destroys this new Managers object.
        GameObject managers = new GameObject("Managers", typeof(SceneController), typeof(InputHandler), typeof(BindingSaveManager));
        // GetNames lists names in value order. With default enum numbering, the clip at (int)sound
        // is therefore the one named after that sound, which is how SoundsController picks it.
        managers.AddComponent<SoundsController>()
            .Set("_clips", Enum.GetNames(typeof(Sound)).Select(name => new AudioClip { name = name }).ToArray())
            .Set("_audioSource", managers.AddComponent<AudioSource>());

        // Music gets its own AudioSource, apart from the one that plays one-shot sounds, so their
        // volumes are set independently.
        AudioSource music = managers.AddComponent<AudioSource>();
        music.clip = new AudioClip { name = "Music" };
        managers.AddComponent<MusicController>().Set("_audioSource", music);

        // There is one particle prefab per ParticleType, in declaration order, since
        // ParticlesController indexes the array by (int)type: Step is 0 and LevelComplete is 5.
        managers.AddComponent<ParticlesController>().Set("_particlePrefabs", Enum.GetNames(typeof(ParticlesController.ParticleType))
            .Select(name => Engine.Prefab(new GameObject(name + "Particles", typeof(ParticleSystem))).GetComponent<ParticleSystem>()).ToArray());

        MenuManager menu = new GameObject("MenuManager", typeof(RectTransform)).AddComponent<MenuManager>();
        Transform mainPanel = Make("MainPanel", menu.transform, 0, 0, typeof(RectTransform)).transform;
        Button(mainPanel, "Play", menu.StartGame);
        Button(mainPanel, "Levels", menu.OpenLevelSelect);
        Button(mainPanel, "Settings", menu.OpenSettings);
        Button(mainPanel, "Authors", menu.OpenAuthors);
        Button(mainPanel, "Quit", menu.CloseGame);

        Transform levelSelectPanel = Make("LevelSelectPanel", menu.transform, 0, 0, typeof(RectTransform)).transform;
        Button[] levelButtons = { Button(levelSelectPanel, "Level1", () => menu.SelectLevel(1)), Button(levelSelectPanel, "Level2", () => menu.SelectLevel(2)) };
        Button(levelSelectPanel, "Back", menu.Back);

        Transform settingsPanel = Make("SettingsPanel", menu.transform, 0, 0, typeof(RectTransform)).transform;
        // The order of the sliders fixes the indices used below: 0 Music, 1 Sounds, 2 Master, 3
        // Brightness, 4 Contrast.
        Slider[] sliders = new[] { "Music", "Sounds", "Master", "Brightness", "Contrast" }
            .Select(name => Make(name, settingsPanel, 0, 0, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>()).ToArray();
        Button(settingsPanel, "Reset", menu.ResetSettings);
        Button(settingsPanel, "Back", menu.Back);

        Transform authorsPanel = Make("AuthorsPanel", menu.transform, 0, 0, typeof(RectTransform)).transform;
        Button(authorsPanel, "Link", () => menu.OpenLink("https://example.com/authors"));
        Button(authorsPanel, "Back", menu.Back);

        VolumeProfile volumeProfile = new VolumeProfile();
        volumeProfile.components.Add(new ColorAdjustments());

        menu.Set("_mainPanel", mainPanel.gameObject).Set("_levelSelectPanel", levelSelectPanel.gameObject)
            .Set("_settingsPanel", settingsPanel.gameObject).Set("_authorsPanel", authorsPanel.gameObject)
            .Set("_levelButtons", levelButtons).Set("_levelIds", new[] { "1.1", "1.2" })
            .Set("_musicVolumeSlider", sliders[0]).Set("_soundsVolumeSlider", sliders[1]).Set("_masterVolumeSlider", sliders[2])
            .Set("_brightnessSlider", sliders[3]).Set("_contrastSlider", sliders[4]).Set("_volumeProfile", volumeProfile);
    }

    private static void Level()
    {
        Orchestrator orchestrator = new GameObject("Orchestrator").AddComponent<Orchestrator>();
        Transform startPanel = Make("StartPanel", null, 0, 0, typeof(RectTransform)).transform;
        string[] keys = { "a", "d", "w", "s", "space", "e", "q" };

        // Keys run along y 100 at x = i × 100, so a is at 0, space at 400 and q at 600. Each key's
        // sprite and path are named after it, such as <Keyboard>/space, and AutoSetIcon runs only
        // after that path is set.
        for (int i = 0; i < keys.Length; i++)
        {
            GameObject key = Make(keys[i], startPanel, i * 100, 100, typeof(RectTransform), typeof(Image), typeof(KeyButton));
            key.GetComponent<Image>().sprite = new Sprite { name = keys[i] };
            key.GetComponent<KeyButton>().Set("_bindingPath", "<Keyboard>/" + keys[i]).AutoSetIcon();
        }

        // There are six actions for seven keys, so one key is always left over. Slots sit at y
        // -100 with the same x spacing, each named after its action, such as Jump at 400.
        Binding[] actions = { Binding.MoveLeft, Binding.MoveRight, Binding.MoveUp, Binding.MoveDown, Binding.Jump, Binding.Interact };
        orchestrator.SetBindingSlots(actions.Select((action, i) =>
            Make(action.ToString(), startPanel, i * 100, -100, typeof(RectTransform), typeof(Image), typeof(BindingSlot)).GetComponent<BindingSlot>().Set("_action", action)).ToArray());
        Button(startPanel, "Start", orchestrator.TryStart);
        // The popup is a child of StartPanel, so it is hidden whenever the panel is inactive.
        Transform popup = Make("StartPopup", startPanel, 0, 0, typeof(RectTransform)).transform;
        Button(popup, "Yes", orchestrator.ForceGameStart);
        Button(popup, "No", orchestrator.CancelGameStart);

        // Ground is 50 wide and centred at x 16, so it spans -9 to 41, with its top edge at y 0.
        // The ladder is a 1 × 5 trigger spanning y 0 to 5.
        Box(Make("Ground", null, 16, -0.5f), 50, 1, false).gameObject.layer = GROUND_LAYER;
        Box(Make("Ladder", null, -4, 2.5f), 1, 5, true).gameObject.layer = LADDER_LAYER;

        // The door's solid 0.5 × 20 collider spans y 0 to 20 and sits on the ground layer. The
        // lever's one attached transform targets the door with a Move of (0, 3.5) at speed 4.
        GameObject door = Make("Door", null, 22, 10);
        Box(door, 0.5f, 20, false).gameObject.layer = GROUND_LAYER;
        GameObject lever = Make("Lever", null, 3, 0.5f, typeof(Animator), typeof(LeverController));
        Box(lever, 1, 1, true);
        lever.GetComponent<Animator>().AddEvent("Active", true, 0.3f, nameof(LeverController.AnimationFinished), false);
        lever.GetComponent<Animator>().AddEvent("Active", false, 0.3f, nameof(LeverController.AnimationFinished), false);
        lever.GetComponent<LeverController>().Set("_attachedTransforms", new[]
        {
            new LeverTransform { Target = door.transform, TransformType = TransformType.Move, Move = new Vector2(0, 3.5f), Speed = 4 }
        });

        GameObject teleportTrail = Engine.Prefab(new GameObject("TeleportTrail", typeof(TrailRenderer)));
        // PortalA and PortalB share the Red channel, 25.5 units apart; PortalOff uses the Unactive
        // channel.
        Portal("PortalA", 5.5f, PortalChannel.Red, teleportTrail);
        Portal("PortalOff", 7.5f, PortalChannel.Unactive, teleportTrail);
        Portal("PortalB", 31, PortalChannel.Red, teleportTrail);

        Transform rock = Make("Rock", null, 9.5f, 8).transform;
        Box(Make("FallingTrigger", null, 9.5f, 1, typeof(FallingObjectTrigger)), 1, 2, true).GetComponent<FallingObjectTrigger>()
            .Set("_object", rock).Set("_target", Make("RockTarget", null, 9.5f, 4).transform);
        Box(Make("JumpPad", null, 18, 0.25f, typeof(JumpPad)), 1, 0.5f, true);

        // The start point is the platform's own position and the end is 3 units to the right. At y
        // -0.25 and height 0.5, the platform's top is flush with the ground at y 0.
        GameObject platform = Make("Platform", null, 12, -0.25f, typeof(MovingPlatform));
        Box(platform, 2, 0.5f, false).gameObject.layer = GROUND_LAYER;
        platform.GetComponent<MovingPlatform>().Set("_startPoint", Make("PlatformStart", null, 12, -0.25f).transform).Set("_endPoint", Make("PlatformEnd", null, 15, -0.25f).transform);

        // The blade is a child of the pendulum, 5 units below it. At zero rotation it sits at (25,
        // 0.5), and it follows any swing through the parent.
        Box(Make("Blade", Make("Pendulum", null, 25, 5.5f, typeof(Pendulum)).transform, 0, -5, typeof(DeathTrigger)), 0.8f, 0.8f, true);
        Box(Make("Spikes", null, 28, 0.25f, typeof(DeathTrigger)), 1, 0.5f, true);
        LevelCompletedTrigger exit = Box(Make("Exit", null, 33, 0.5f, typeof(LevelCompletedTrigger)), 1, 1, true).GetComponent<LevelCompletedTrigger>();

        // An orthographic size of 5 shows 10 units vertically. The composer aims 1 unit above its
        // target, with damping 1 on every axis.
        GameObject camera = Make("Camera", null, 0, 0, typeof(CinemachineCamera), typeof(CinemachinePositionComposer), typeof(CinemachineConfiner2D),
            typeof(CinemachineBasicMultiChannelPerlin), typeof(CameraShakeController));
        camera.GetComponent<CinemachineCamera>().Lens.OrthographicSize = 5;
        camera.GetComponent<CinemachinePositionComposer>().Damping = Vector3.one;
        camera.GetComponent<CinemachinePositionComposer>().TargetOffset = new Vector3(0, 1);

        // _playerSpawnPos (0, 0.5) puts the player's 1-unit-high box with its bottom on the ground
        // top at y 0.
        orchestrator.Set("_gameStartPanel", startPanel.gameObject).Set("_forceGameStartPopup", popup.gameObject).Set("_player", Player())
            .Set("_levelCompletedTrigger", exit).Set("_playerSpawnPos", new Vector2(0, 0.5f)).Set("_cinemachineCamera", camera.GetComponent<CinemachineCamera>());

        Transform pausePanel = Make("PausePanel", null, 0, 0, typeof(RectTransform)).transform;
        PauseController pause = new GameObject("PauseController").AddComponent<PauseController>().Set("_pausePanel", pausePanel.gameObject);
        Button(pausePanel, "Resume", pause.Resume);
        Button(pausePanel, "Restart", pause.Restart);
        Button(pausePanel, "RestartWithSavedKeys", pause.RestartSkipBindings);
        Button(pausePanel, "Menu", pause.GoToMenu);
    }

    private static GameObject Player()
    {
        // The player's solid 0.8 × 1 box puts its feet at local y -0.5, where the ground check and
        // the three particle points sit.
        GameObject player = Make("Player", null, 0, 0, typeof(Rigidbody2D), typeof(Animator), typeof(SpriteRenderer), typeof(PlayerMovementController));
        player.tag = "Player";
        Box(player, 0.8f, 1, false);

        GameObject cameraTarget = Make("CameraTarget", player.transform, 1.3f, 0, typeof(CameraTargetController));
        cameraTarget.GetComponent<CameraTargetController>().Set("_player", player.transform).Set("_target", cameraTarget.transform);

        Animator animator = player.GetComponent<Animator>();
        // State 1 carries both step events, State 2 the jump and State 5 the ladder sound. True is
        // passed for the step and ladder events, false for the jump.
        animator.AddEvent("State", 1, 0.3f, nameof(PlayerMovementController.SpawnFrontStepParticle), true);
        animator.AddEvent("State", 1, 0.3f, nameof(PlayerMovementController.SpawnBackStepParticle), true);
        animator.AddEvent("State", 2, 0.05f, nameof(PlayerMovementController.SpawnJumpParticle), false);
        animator.AddEvent("State", 5, 0.3f, nameof(PlayerMovementController.SpawnLadderSound), true);

        // Each body part is a 0.3 × 0.3 solid box with a Rigidbody2D, kept as a prefab and not
        // parented to the player.
        GameObject[] bodyParts = new[] { "Head", "Body", "Legs" }
            .Select(name => Engine.Prefab(Box(Make(name, null, 0, 0, typeof(Rigidbody2D)), 0.3f, 0.3f, false).gameObject)).ToArray();

        player.GetComponent<PlayerMovementController>().Set("_animator", animator)
            .Set("_groundCheck", Box(Make("GroundCheck", player.transform, 0, -0.5f), 0.6f, 0.1f, true))
            .Set("_groundLayer", new LayerMask { value = 1 << GROUND_LAYER }).Set("_ladderLayer", new LayerMask { value = 1 << LADDER_LAYER })
            .Set("_groundMaterial", new PhysicsMaterial2D { name = "Ground" }).Set("_wallMaterial", new PhysicsMaterial2D { name = "Wall" })
            .Set("_deathBodyParts", bodyParts)
            .Set("_frontStepParticlePoint", Make("FrontStepPoint", player.transform, 0.3f, -0.5f).transform)
            .Set("_backStepParticlePoint", Make("BackStepPoint", player.transform, -0.3f, -0.5f).transform)
            .Set("_jumpParticlePoint", Make("JumpPoint", player.transform, 0, -0.5f).transform);

        return Engine.Prefab(player);
    }

    private static void Portal(string name, float x, PortalChannel channel, GameObject teleportTrail)
    {
        GameObject portal = Make(name, null, x, 0.5f, typeof(SpriteRenderer), typeof(ParticleSystem), typeof(PortalController));
        Box(portal, 1, 1, true);
        portal.GetComponent<PortalController>().Set("_channel", channel).Set("_teleportTrailPrefab", teleportTrail)
            .Set("_spriteRenderer", portal.GetComponent<SpriteRenderer>()).Set("_particleSystem", portal.GetComponent<ParticleSystem>());
    }

    private static void GameComplete()
    {
        GameCompleteScreen screen = new GameObject("GameCompleteScreen", typeof(RectTransform)).AddComponent<GameCompleteScreen>();
        Button(screen.transform, "Menu", screen.Menu);
    }

    /// <summary>
    /// The parent is set before the position, so x and y are local to the parent; with a null
    /// parent they are world coordinates.
    /// </summary>
    private static GameObject Make(string name, Transform parent, float x, float y, params Type[] components)
    {
        GameObject gameObject = new GameObject(name, components);
        gameObject.transform.parent = parent;
        gameObject.transform.localPosition = new Vector3(x, y);
        return gameObject;
    }

    private static Button Button(Transform parent, string name, UnityAction onClick)
    {
        Button button = Make(name, parent, 0, 0, typeof(RectTransform), typeof(Image), typeof(Button), typeof(ButtonHighlight)).GetComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    private static BoxCollider2D Box(GameObject gameObject, float width, float height, bool isTrigger)
    {
        BoxCollider2D box = gameObject.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = isTrigger;
        return box;
    }

    /// <summary>
    /// Looks up a non-public instance field on the runtime type, so private fields declared in a
    /// base class are not found. A misspelled name makes GetField return null and SetValue throw,
    /// and a value of the wrong type also throws. Returning the component as T keeps chains typed,
    /// as in the KeyButton's AutoSetIcon call.
    /// </summary>
    private static T Set<T>(this T component, string field, object value) where T : Component
    {
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
        return component;
    }
}
