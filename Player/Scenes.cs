// The placeholder scenes and prefabs, built in code from the game's real classes with blank art.
// The house scene that the levels load is in House.cs.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The strings are the keys each builder is registered under: scenes are built for their side
/// effects, while resources return the Object that was created.
/// </summary>
static class Scenes
{
    public static void RegisterAll()
    {
        EngineLoop.RegisterScene("brightnessAdjust", BrightnessAdjustScene);
        EngineLoop.RegisterScene("menu", MenuScene);
        EngineLoop.RegisterScene("sceneloader", SceneLoaderScene);
        EngineLoop.RegisterScene("Player", PlayerScene);
        EngineLoop.RegisterScene("jumpscare", JumpscareScene);
        EngineLoop.RegisterScene("Credits", CreditsScene);
        EngineLoop.RegisterScene("commercial", CommercialScene);
        EngineLoop.RegisterScene("house", House.Build);
        EngineLoop.RegisterResource("AliceConsole", ConsolePrefab);
        EngineLoop.RegisterResource("Managers/AudioController", AudioControllerPrefab);
        EngineLoop.RegisterResource("Managers/ModelManager", ModelManagerPrefab);
        EngineLoop.RegisterResource("Props/Egg", EggPrefab);
        // Each lambda captures its own value of mat, because foreach variables are per iteration
        // in C#. So the three paths make materials named DebugVisibleMat, DebugInvisibleMat and
        // DebugInterestingMat, not three copies of the last name.
        foreach (string mat in new[] { "DebugVisibleMat", "DebugInvisibleMat", "DebugInterestingMat" })
            EngineLoop.RegisterResource("DebugMaterials/" + mat, () => new Material(mat));
    }

    /// <summary>The scene's Setup; levels load the player, the jumpscare and the enemy manager.</summary>
    public static Setup SetupObject(bool level, bool mainMenu = false)
    {
        return Add<Setup>(Obj("Setup"), s =>
        {
            s.mainMenu = mainMenu;
            // There are three cases. SetupObject(true) sets only the load flags.
            // SetupObject(false, true) marks the main menu. SetupObject(false) leaves both flags
            // false, so commercial becomes true; BrightnessAdjustScene and CommercialScene pass
            // exactly this.
            s.commercial = !level && !mainMenu;
            // The three load flags always take the same value.
            s.loadPlayer = s.loadJumpscare = s.loadMama = level;
        });
    }

    static void BrightnessAdjustScene()
    {
        SetupObject(false);
        Camera cam = Camera("Main Camera", null, true);
        // The post-processing behaviour sits on the camera that BrightnessAdjust receives as
        // mainCam. Its profile is a fresh, empty instance created in code.
        Add<PostProcessingBehaviour>(cam.gameObject);
        GameObject canvas = Obj("BrightnessCanvas");
        Text("Instructions", canvas.transform, "Adjust the brightness until the symbol is barely visible");
        Slider slider = Add<Slider>(Obj("BrightnessSlider", canvas.transform));
        BrightnessAdjust adjust = Add<BrightnessAdjust>(Obj("BrightnessAdjust"), b =>
        {
            b.brightnessSlider = slider;
            b.profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
            // The CanvasGroup goes on the same canvas object that holds the instructions, the
            // slider and the confirm button.
            b.canvasGroup = Add<CanvasGroup>(canvas);
            b.mainCam = cam;
        });
        // The button is made after Add returns, because its listener needs the BrightnessAdjust
        // instance held in adjust.
        Button("Confirm", canvas.transform, adjust.OnPressConfirm);
    }

    static void MenuScene()
    {
        SetupObject(false, true);
        Camera("Main Camera", null, true);
        GameObject menuObject = Obj("MainMenu");
        MainMenu menu = Add<MainMenu>(menuObject);
        var labels = new List<SuperTextMesh>();
        Transform main = Obj("MainMenuHolder", menuObject.transform).transform;
        Transform options = Obj("OptionsMenuHolder", menuObject.transform).transform;
        Transform wipe = Obj("WipeDataMenuHolder", menuObject.transform).transform;
        // Each call makes a Button under the given holder and wires its click to a menu handler.
        // It then creates the button's label as a child of the button, records that label in
        // labels and returns it, so callers can keep the text they change later.
        SuperTextMesh MenuButton(string label, Transform holder, System.Action onClick)
        {
            Button b = Add<Button>(Obj("Button " + label, holder));
            // The handler is wrapped in a lambda so that a plain System.Action can be passed to
            // onClick.AddListener.
            b.onClick.AddListener(() => onClick());
            labels.Add(Label("Label", b.transform, label));
            return labels[labels.Count - 1];
        }
        menu.continueText = MenuButton("Continue", main, menu.OnPressButtonContinue);
        // This relies on MenuButton creating the label under the button's transform. The label's
        // parent is therefore the Continue button, whose Button component is fetched here.
        menu.buttonContinue = menu.continueText.transform.parent.GetComponent<Button>();
        MenuButton("New Game", main, menu.OnPressButtonNewGame);
        MenuButton("Options", main, menu.OnPressButtonOptions);
        MenuButton("Quit", main, menu.OnPressButtonQuit);
        menu.sensitivityText = MenuButton("Mouse Sensitivity", options, menu.OnMouseSensitivityPressed);
        menu.motionBlurText = MenuButton("Motion Blur", options, menu.OnMotionBlurTogglePressed);
        menu.AAText = MenuButton("Anti-Aliasing", options, menu.OnAATogglePressed);
        menu.AOText = MenuButton("Ambient Occlusion", options, menu.OnAOTogglePressed);
        menu.volumetricText = MenuButton("Volumetric Lighting", options, menu.OnVolumetricTogglePressed);
        MenuButton("Wipe Data", options, menu.OnPressButtonWipeData);
        MenuButton("Adjust Brightness", options, menu.OnAdjustBrightnessPressed);
        MenuButton("Back", options, menu.OnPressButtonBack);
        // The warning is not a button, but it goes into labels too. menu.txts therefore holds
        // every text from all three holders, in creation order.
        labels.Add(Label("Warning", wipe, "Wipe all progress?"));
        MenuButton("Confirm Wipe", wipe, menu.OnConfirmDataWipe);
        // Cancel calls the same handler as the Options button.
        MenuButton("Cancel", wipe, menu.OnPressButtonOptions);
        menu.mainMenuHolder = main.gameObject;
        menu.optionsMenuHolder = options.gameObject;
        menu.wipeDataMenuHolder = wipe.gameObject;
        // This must come after the last Label or MenuButton call, because labels made later would
        // not be in the array.
        menu.txts = labels.ToArray();
        // The egg counter hangs under the menu object with its own CanvasGroup, apart from the
        // three holders.
        GameObject eggs = Obj("EggCounter", menuObject.transform);
        menu.eggGroup = Add<CanvasGroup>(eggs);
        menu.eggText = Text("EggText", eggs.transform, "");
    }

    static void SceneLoaderScene()
    {
        // Unlike most scenes here, the loader creates no Setup object and no camera.
        GameObject root = Obj("SceneLoader");
        GameObject graphics = Obj("LoadingGraphics", root.transform);
        Add<SceneLoader>(root, l =>
        {
            l.graphicsHolder = graphics;
            // The postVHSPro effect is added to the loader's root, not to a camera.
            l.vhs = Add<postVHSPro>(root);
            l.loadingText = Label("LoadingText", graphics.transform, "LOADING...");
        });
    }

    static void PlayerScene()
    {
        GameObject player = Obj("Player");
        // The Ignore Raycast layer is one of the layers that PlayerActionController's rayMask
        // leaves out. The ray cast from the player's camera therefore does not hit the player's
        // own collider.
        player.tag = "Player";
        player.layer = LayerMask.NameToLayer("Ignore Raycast");
        // The body is kinematic, so physics forces don't move it; FirstPersonController moves it
        // by writing transform.position directly.
        Add<Rigidbody>(player, r => r.isKinematic = true);
        Add<BoxCollider>(player, c =>
        {
            // The box is 1.8 tall and centred at 0.9, so it spans from the player's origin up to
            // 1.8 on a 0.6 by 0.6 footprint. The camera at 1.6 sits inside it, near the top.
            c.center = new Vector3(0f, 0.9f, 0f);
            c.size = new Vector3(0.6f, 1.8f, 0.6f);
        });
        Camera cam = Camera("PlayerCamera", player.transform, true, 0f, 1.6f, 0f);
        // FirstPersonController.Awake takes this camera's local position as the rest point that
        // screenshake returns to. The controller turns the camera for pitch, while the player
        // object takes the yaw.
        Add<FirstPersonController>(player, f => f.cameraTransform = cam.transform);

        GameObject hudObject = Obj("HUD");
        HUD hud = Add<HUD>(hudObject, h =>
        {
            h.questText = Label("QuestText", hudObject.transform, "");
            h.hintText = Label("HintText", hudObject.transform, "");
            h.tattletailStatsHolder = Obj("PetStats", hudObject.transform);
            h.tattletailStatsText = Text("PetStatsText", h.tattletailStatsHolder.transform, "");
            h.holdBar = Add<Image>(Obj("HoldBar", hudObject.transform));
            h.noiseIndicator = Add<CanvasGroup>(Obj("NoiseIndicator", hudObject.transform));
        });

        // The carried flashlight is a root object, not a child of the camera. The two hand objects
        // under the camera are handed over as templates, one for normal carrying and one for
        // shaking.
        GameObject flashlight = Obj("CarriedFlashlight");
        Add<FlashlightController>(player, f =>
        {
            f.flashlight = flashlight;
            f.flashlightTemplate = Obj("FlashlightHand", cam.transform, 0.3f, -0.3f, 0.5f).transform;
            f.flashlightShakeTemplate = Obj("FlashlightShakeHand", cam.transform, 0.3f, -0.45f, 0.4f).transform;
            f.spotlight = Add<Light>(Obj("Spotlight", flashlight.transform), l => l.type = LightType.Spot);
            // A single Ramp() result is assigned to all three curves.
            f.lightAngleCurve = f.lightIntensityCurve = f.glowCurve = Ramp();
            // This is a one-element array: the lens renderer is the only glowing renderer.
            f.glowingRenderers = new Renderer[] { Add<MeshRenderer>(Obj("Lens", flashlight.transform), r => r.sharedMaterial = new Material("FlashlightLens")) };
            f.glowBaseColor = Color.white;
            f.shakeClip = Clip("flashlight_shake", 0.4f);
            f.buzzClip = Clip("flashlight_buzz", 1f);
        });

        // Like the flashlight, the carried pet is a root object, here given a pet model. Its hand
        // template sits at negative x under the camera, while the flashlight's sits at positive x.
        GameObject pet = Obj("CarriedPet");
        PetModel(pet.transform);
        Add<TattletailController>(player, t =>
        {
            t.tattletail = pet;
            t.tattletailTemplate = Obj("PetHand", cam.transform, -0.3f, -0.35f, 0.6f).transform;
            t.shakeDist = 0.02f;
            t.shakeOmega = 40f;
        });

        Add<PlayerActionController>(cam.gameObject, p =>
        {
            // The ~ inverts the mask, so the ray hits every layer except Ignore Raycast, Trigger
            // and Carryable, out to a rayDist of 3 units.
            p.rayMask = ~LayerMask.GetMask("Ignore Raycast", "Trigger", "Carryable");
            p.rayDist = 3f;
            p.actionText = Label("ActionText", hudObject.transform, "");
            p.rayCam = cam;
            p.crosshair = Add<Image>(Obj("Crosshair", hudObject.transform));
            p.crosshairSpriteBasic = new Sprite { name = "CrosshairBasic" };
            p.crosshairSpriteInteract = new Sprite { name = "CrosshairInteract" };
            p.crosshairNormalColor = Color.white;
            p.crosshairHoverColor = new Color(1f, 0.8f, 0.2f);
        });
    }

    static void JumpscareScene()
    {
        GameObject root = Obj("Jumpscare");
        GameObject holder = Obj("Holder", root.transform);
        Add<JumpscareManager>(root, j =>
        {
            j.holder = holder;
            j.animator = Add<Animator>(Obj("MamaJumpscare", holder.transform));
            // The animation clip and the audio clip are both 2.5 seconds long, so the picture and
            // the sound of the scare last the same time.
            j.scareClip = new AnimationClip { name = "jumpscareMama", length = 2.5f };
            j.source = Add<AudioSource>(root, s =>
            {
                s.clip = Clip("jumpscare", 2.5f);
                // playOnAwake is off, so loading the scene alone doesn't start the scare sound.
                s.playOnAwake = false;
            });
        });
    }

    static void CreditsScene()
    {
        // The credits scene creates no Setup object.
        Camera("Main Camera", null, true);
        GameObject credits = Obj("Credits");
        Text("Title", credits.transform, "THANKS FOR PLAYING");
        Text("Names", credits.transform, "Made by a small team with a lot of help");
        // Through c.gameObject, the CanvasGroup goes on the Cover object itself, the same object
        // CreditsScript is on.
        Add<CreditsScript>(Obj("Cover", credits.transform), c => c.canvas = Add<CanvasGroup>(c.gameObject));
    }

    static void CommercialScene()
    {
        SetupObject(false);
        // This camera is built from separate components. The MainCamera tag makes it what
        // Camera.main returns, and the listener, VHS effect, Animator and CommercialCam all sit on
        // this one object.
        GameObject handheld = Obj("HandheldCamera", null, 0f, 1.5f, -4f);
        handheld.tag = "MainCamera";
        Add<Camera>(handheld);
        Add<AudioListener>(handheld);
        Add<postVHSPro>(handheld);
        Add<Animator>(handheld);
        Add<CommercialCam>(handheld);

        GameObject set = Obj("CommercialSet");
        var pets = new[] { PetModel(Obj("PetRed", set.transform, -1f, 1f, 0f).transform), PetModel(Obj("PetBlue", set.transform, 1f, 1f, 0f).transform) };
        // The closed and open gifts share one position. The open one starts inactive, so only the
        // closed one shows until a shot swaps them.
        GameObject giftClosed = Obj("GiftClosed", set.transform, 0f, 0.5f, 1f);
        GameObject giftOpen = Obj("GiftOpen", set.transform, 0f, 0.5f, 1f);
        giftOpen.SetActive(false);
        GameObject shotPanel = Obj("ShotButtons");
        // One button with a CAM label is passed to the director as shotButtonTemplate.
        Button template = Add<Button>(Obj("ShotButtonTemplate", shotPanel.transform));
        Text("Label", template.transform, "CAM");
        Add<CommercialDirectorPlayable>(Obj("CommercialDirector"), d =>
        {
            d.anim = Add<Animation>(d.gameObject);
            d.handheldCamera = handheld;
            d.shotButtonTemplate = template;
            d.lights = new[] { Add<Light>(Obj("KeyLight", set.transform, 0f, 3f, -2f)), Add<Light>(Obj("FillLight", set.transform, 2f, 3f, -1f)) };
            d.bubbleParticles = Particles("Bubbles", set.transform);
            // Wide shows both pets, CloseUp only pets[0] (PetRed) and Gift only pets[1] (PetBlue).
            // CloseUp carries the gift objects: giftClosed as activeBefore and giftOpen as
            // activeAfter, with changeObjectsAfterTime set to 12.
            d.shots = new[]
            {
                new CommercialShot { clip = new AnimationClip { name = "Wide", length = 4f }, shotName = "Wide", tattletails = pets, macro = TattletailAnimator.Macro.Talk },
                new CommercialShot { clip = new AnimationClip { name = "CloseUp", length = 4f }, shotName = "CloseUp", tattletails = new[] { pets[0] }, macro = TattletailAnimator.Macro.AdjustEars, changeObjectsAfterTime = 12f, activeBefore = giftClosed, activeAfter = giftOpen },
                new CommercialShot { clip = new AnimationClip { name = "Gift", length = 4f }, shotName = "Gift", tattletails = new[] { pets[1] }, macro = TattletailAnimator.Macro.TalkDemon, changeObjectsAfterTime = 20f },
            };
        });

        // This second camera is placed at z -10, farther back than the handheld camera at -4. The
        // director tool's CardText label goes under it.
        GameObject textCamera = Obj("TextCamera", null, 0f, 1.5f, -10f);
        Add<Camera>(textCamera);
        Add<CommercialDirector>(Obj("DirectorTool"), d =>
        {
            d.anim = Add<Animation>(d.gameObject);
            // There are three camera clips here and three card lines below, so the two arrays have
            // matching lengths.
            d.clips = new[] { new AnimationClip { name = "Orbit", length = 4f }, new AnimationClip { name = "Dolly", length = 4f }, new AnimationClip { name = "Push", length = 4f } };
            d.handheldCamera = handheld;
            d.textCamera = textCamera;
            d.textMesh = Label("CardText", textCamera.transform, "");
            d.textLines = new[] { "Your new best friend", "Talks, sings and laughs", "Order yours today" };
        });
    }

    static Object ConsolePrefab()
    {
        // GameConsole shows and hides this holder under the root, and both text objects sit inside
        // it.
        GameObject root = Obj("AliceConsole");
        GameObject holder = Obj("ConsoleHolder", root.transform);
        Add<GameConsole>(root, c =>
        {
            c.consoleHolder = holder;
            c.inputText = Text("Input", holder.transform, "> ");
            c.outputText = Text("Output", holder.transform, "");
        });
        // GameConsole.Initialize still has to be called on this object to make it the console
        // instance and hide the holder.
        return root;
    }

    /// <summary>Every sound the game plays, with blank clips; the loops are marked.</summary>
    static Object AudioControllerPrefab()
    {
        GameObject root = Obj("AudioController");
        AudioController controller = Add<AudioController>(root);
        // Adds one AudioItem per name; the clip gets the same name and length, and every item
        // shares the loop flag. For example, Sound(0.3f, false, "servo") adds a 0.3-second,
        // non-looping item called servo.
        void Sound(float seconds, bool loop, params string[] names)
        {
            foreach (string n in names)
                controller.items.Add(new AudioItem { Name = n, clip = Clip(n, seconds), Loop = loop });
        }
        Sound(0.3f, false, "servo", "vhs_cam_change", "interact_disabled");
        // The names here must match the AudioID constants, such as mama_bark and
        // music_sting_alert.
        Sound(1f, false, "vhs_glitch", "flashlight_die", "door_open", "loudknock", "shatter", "sting_scary", "mama_run", "mama_run_enter", "mama_bark", "mama_alert_enter", "music_sting_alert");
        Sound(2f, false, "mom_yawn", "tt_pickup", "tt_laugh", "tt_scream", "tt_eat", "tt_wantsBrushing", "tt_low_battery", "tt_bark", "tt_tired", "tt_sing", "tt_warning", "tt_hide_chatter", "tt_no_peeking", "convo_mom", "convo_dad", "seance_whispers");
        Sound(3f, false, "mama_idle", "music_sting_ending");
        Sound(6f, false, "tt_mama_conversation", "music_seance");
        Sound(12f, false, "phone_ending");
        Sound(30f, false, "music_commercial");
        // Only this call sets Loop to true, and every looping sound gets a 2-second clip.
        Sound(2f, true, "flashlight_danger", "tattle_shake", "mama_idle_alert", "phone_ring_loop", "vhs_noise_loop", "mama_music", "mama_seance_loop", "commercial_instrumental");
        return root;
    }

    static Object ModelManagerPrefab()
    {
        GameObject model = Obj("MamaModel");
        Obj("mamaTop", model.transform, 0f, 2.2f, 0f);
        // The model is a separate root object. Only the ModelManager root is returned, and the
        // model is reached through mamaModel.
        GameObject root = Obj("ModelManager");
        Add<ModelManager>(root, m => m.mamaModel = model);
        return root;
    }

    static Object EggPrefab()
    {
        GameObject egg = Obj("Egg");
        // Vector3.one * 0.25 gives a 0.25 cube. The collider is on the egg root, while the
        // renderer sits on a child.
        Add<BoxCollider>(egg, c => c.size = Vector3.one * 0.25f);
        Add<MeshRenderer>(Obj("EggMesh", egg.transform));
        // The interaction prompt for the egg reads Take Egg.
        Add<Interactable>(egg, i => i.actionText = "Take Egg");
        return egg;
    }
}
