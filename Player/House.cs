// The placeholder house that every level but the commercial loads. Its quest order depends on the
// level being played.
using System.Collections.Generic;
using UnityEngine;
using static Build;
using Actions = InteractableActions.Actions;

/// <summary>
/// Builds the house level as one hierarchy under root: managers, spawns, lights and doors, patrol
/// nodes, rooms, quest items, scares, basement, séance, hide and seek, recolouring and finally the
/// quest order. Build is the entry point: it clears the spawn table and makes a new root before
/// anything is parented to it. Spawns must run before any builder that names a checkpoint, since
/// Quest looks the id up at once. Every level gets the same objects apart from the Christmas tree
/// egg; levels differ in the quest list, which always opens with boxing the pet and grabbing the
/// flashlight, then adds LevelQuests' entries.
/// </summary>
static class House
{
    /// <summary>
    /// The game's code takes height zero to separate the floors, and the player above 1.25 to be
    /// upstairs and below -1.25 in the basement: the house stands with its ground floor at 1.5 and
    /// its basement 3 lower. Positions inside it are given from the ground floor.
    /// </summary>
    public const float GroundFloorHeight = 1.5f, BasementHeight = -1.5f;

    /// <summary>
    /// The current build's root, raised to GroundFloorHeight, so every local y below is measured
    /// from the ground floor: local -3 is world -1.5, which is BasementHeight.
    /// </summary>
    static Transform root;
    /// <summary>
    /// Filled by Spawns and read by Quest; a checkpoint id missing from it makes the lookup throw
    /// KeyNotFoundException.
    /// </summary>
    static readonly Dictionary<string, PlayerSpawn> spawns = new Dictionary<string, PlayerSpawn>();

    /// <summary>The quests of each level after picking up the pet and the flashlight.</summary>
    static QuestType[] LevelQuests(LevelEnum level)
    {
        // Levels not named here get feeding then bed. Example: _2_MinorMischief gives the full
        // order box, flashlight, groom, charge, bed.
        switch (level)
        {
            case LevelEnum._2_MinorMischief: return new[] { QuestType.GROOM_TATTLETAIL, QuestType.CHARGE_TATTLETAIL, QuestType.GO_TO_BED };
            case LevelEnum._3_MamasBoy: return new[] { QuestType.INVESTIGATE_GRINDING, QuestType.LOOK_AT_MAMA, QuestType.GO_TO_BED };
            case LevelEnum._4_FunnyGames: return new[] { QuestType.START_SEANCE, QuestType.RESTART_SEANCE_1, QuestType.FIND_HIDDEN_CANDLE, QuestType.FINISH_SEANCE, QuestType.GO_TO_BED };
            case LevelEnum._6_TheParty: return new[] { QuestType.INVESTIGATE_CONVERSATION, QuestType.HIDE_1, QuestType.SEEK_1, QuestType.GO_TO_BED };
            case LevelEnum._8_Christmas: return new[] { QuestType.FEED_TATTLETAIL, QuestType.BRING_VHS_TO_TV };
            default: return new[] { QuestType.FEED_TATTLETAIL, QuestType.GO_TO_BED };
        }
    }

    public static void Build()
    {
        // Clearing first keeps spawns from an earlier build out of this one; Spawns then writes
        // each id once.
        spawns.Clear();
        root = Obj("House", null, 0f, GroundFloorHeight, 0f).transform;
        Scenes.SetupObject(true);
        Add<HouseManager>(Obj("HouseManager", root));
        Add<LightsController>(Obj("LightsController", root));
        Instantiate("Managers/ModelManager");
        Fog();
        // Must precede every builder below that passes a checkpoint id.
        Spawns();
        LightsAndDoors();
        PatrolNodes();
        Rooms();
        Pickups();
        CareStations();
        Scares();
        Basement();
        Seance();
        HideAndSeek();
        Recolor();

        var order = new List<QuestInfo>
        {
            new QuestInfo { questType = QuestType.BOX_TATTLETAIL, advanceUponCompletion = true },
            new QuestInfo { questType = QuestType.GRAB_FLASHLIGHT, advanceUponCompletion = true, activationDelay = 1f },
        };
        // On Christmas the feeding does not advance: the pet's boredom brings the last quest.
        foreach (QuestType type in LevelQuests(GD.currentLevel))
            order.Add(new QuestInfo { questType = type, advanceUponCompletion = !(GD.currentLevel == LevelEnum._8_Christmas && type == QuestType.FEED_TATTLETAIL), activationDelay = 2f });
        // Example: on _8_Christmas the list is box, flashlight after 1 s, then feeding without
        // advancing and the tape to the TV, each after 2 s. The QuestOrder is added after every
        // builder, with the list complete.
        Add<QuestOrder>(Obj("QuestOrder", root), q => q.questList = order);
    }

    static GameObject Instantiate(string path)
    {
        // Loads the prefab at a Resources path and clones it under root; the cast requires the
        // resource to be a GameObject.
        return Object.Instantiate((GameObject)Resources.Load(path), root);
    }

    /// <summary>
    /// A quest's checkpoint is where a restart after a death resumes, with that quest and the ones
    /// before it auto-completed; so a level's last quest (nothing would be left to resume), and the
    /// quests without their own auto-completion (the sight quest, the séance) and those after them,
    /// have none.
    /// </summary>
    static T Quest<T>(GameObject go, QuestType type, string checkpoint = null) where T : QuestBase
    {
        // With no checkpoint id the component keeps its own default checkpoint.
        return Add<T>(go, q =>
        {
            q.questType = type;
            // The id is resolved here, at build time: 'Kitchen' gives the spawn at (4, 0, 4) from
            // the ground floor.
            if (checkpoint != null) q.checkpoint = spawns[checkpoint];
        });
    }

    static Interactable Interactive(GameObject go, string actionText, params Actions[] actions)
    {
        // The actions are stored in the order given; with none, as for the TV, the array is empty.
        return Add<Interactable>(go, i =>
        {
            i.actionText = actionText;
            i.actions.interactActions = actions;
        });
    }

    /// <summary>A one-use quest item: it disappears once used.</summary>
    static Interactable QuestItem(string name, Vector3 position, QuestType type, string checkpoint, string quest, string task, string actionText, params Actions[] actions)
    {
        // A 0.4 m box, so the item is rendered and has a collider.
        GameObject go = Box(name, root, position, Vector3.one * 0.4f);
        Interactable i = Interactive(go, actionText, actions);
        i.quest = quest;
        i.task = task;
        Quest<QuestInteractable>(go, type, checkpoint);
        // The toggle targets the item's own object, so anything built under the item, such as the
        // pet's model, is switched along with it.
        Add<Trigger>(go).toggleActions.Add(new TriggerActionToggleObject { objectToToggle = go, enabled = false });
        return i;
    }

    static void Fog()
    {
        // One metre up and six in from the ground floor origin; the Fog tag lets it be found by
        // tag.
        GameObject fog = Obj("Fog", root, 0f, 1f, 6f);
        fog.tag = "Fog";
        Add<HxVolumetricParticleSystem>(fog);
        Add<ParticleSystem>(fog);
    }

    static void Spawns()
    {
        // Only the Start spawn is marked for level start; yaw turns about the vertical axis, and
        // every spawn here uses 0.
        void Spawn(string id, float x, float y, float z, float yaw, bool start = false)
        {
            GameObject go = Obj("PlayerSpawn_" + id, root, x, y, z);
            go.transform.localRotation = Quaternion.Euler(0f, yaw, 0f);
            spawns[id] = Add<PlayerSpawn>(go, s =>
            {
                s.spawnID = id;
                s.spawnHereOnLevelStart = start;
            });
        }
        Spawn("Start", 0f, 0f, 0f, 0f, true);
        Spawn("Flashlight", -1.5f, 0f, 1.5f, 0f);
        Spawn("Kitchen", 4f, 0f, 4f, 0f);
        Spawn("Hallway", 0f, 0f, 12f, 0f);
        Spawn("Charger", -4f, 0f, 4f, 0f);
        Spawn("Bedroom", -4f, 0f, 10f, 0f);
        // Local y -3 places this spawn at world -1.5, on the basement floor.
        Spawn("Basement", 10f, -3f, 4f, 0f);
    }

    static void LightsAndDoors()
    {
        // Passing on as false leaves the Light component disabled, as for the basement steps, main
        // room and pentagram lights; each light carries its LightType on a HouseLight.
        void HouseLight(HouseManager.LightType type, float x, float y, float z, bool on = true)
        {
            GameObject go = Obj("Light_" + type, root, x, y, z);
            Add<Light>(go, l =>
            {
                l.intensity = 1.5f;
                l.enabled = on;
            });
            Add<HouseLight>(go).lightType = type;
        }
        HouseLight(HouseManager.LightType.Foyer, 0f, 2.5f, 0f);
        HouseLight(HouseManager.LightType.KidBedroom, -4f, 2.5f, 12f);
        HouseLight(HouseManager.LightType.ChristmasTree, 3f, 2f, 2f);
        HouseLight(HouseManager.LightType.BasementSteps, 8f, -0.5f, 1f, false);
        HouseLight(HouseManager.LightType.BasementHallwayToMainRoom, 10f, -1f, 4f);
        HouseLight(HouseManager.LightType.BasementMainRoom, 10f, -1f, 8f, false);
        HouseLight(HouseManager.LightType.Pentagram, 10f, -2.5f, 9f, false);

        // The basement door stands at x 8, in the stairwell gap between the ground floor slabs,
        // with the BasementSteps type that the stairs trigger names in its door data.
        Add<HouseDoor>(Box("BasementDoor", root, new Vector3(8f, 1f, 0f), new Vector3(1f, 2f, 0.1f))).doorType = HouseManager.DoorType.BasementSteps;
    }

    static void PatrolNodes()
    {
        GameObject set = Obj("PatrolNodeSet", root);
        // Each row is a local x, y, z; the last two, at y -3, lie in the basement.
        float[,] points = { { 5f, 0f, 2f }, { -5f, 0f, 2f }, { 5f, 0f, 10f }, { -5f, 0f, 10f }, { 0f, 0f, 15f }, { 10f, -3f, 6f }, { 12f, -3f, 10f } };
        for (int i = 0; i < points.GetLength(0); i++)
            Add<PatrolNode>(Obj("PatrolNode", set.transform, points[i, 0], points[i, 1], points[i, 2]));
        // The set is added once its child nodes already exist.
        Add<PatrolNodeSet>(set);
    }

    static void Rooms()
    {
        // The ground floor hides the basement, but for the stairwell beside the basement door.
        Box("GroundFloor", root, new Vector3(-0.75f, -0.35f, 9f), new Vector3(14.5f, 0.3f, 26f));
        // GroundFloor spans x -8 to 6.5 and this slab x 9.5 to 14, leaving the 3 m gap around the
        // basement door at x 8 open to the basement.
        Box("GroundFloorEast", root, new Vector3(11.75f, -0.35f, 9f), new Vector3(4.5f, 0.3f, 26f));
        Box("HallEndWall", root, new Vector3(0f, 1.25f, 17f), new Vector3(4f, 2.5f, 0.2f));
        Box("KitchenWall", root, new Vector3(2.8f, 1.25f, 8f), new Vector3(0.2f, 2.5f, 3f));
        GameObject radio = Obj("Radio", root, -3f, 1f, 4f);
        Add<AudioSource>(radio, s =>
        {
            // Clip gives an 8 s blank clip, which loops.
            s.clip = Clip("radio_music", 8f);
            s.loop = true;
        });
        Add<AudioSourceCompanion>(radio);
        Add<LocationSoundFilter>(radio);
        GameObject decorations = Obj("Decorations", root, 3f, 0f, 2f);
        for (int i = 0; i < 3; i++)
            Obj("Ornament" + i, decorations.transform, i * 0.5f, 1f, 0f);
        Add<RandomizeChildren>(decorations);
        RequestTalk talker = Add<RequestTalk>(Obj("KitchenTalk", root), r => r.sound = "tt_bark");
        Trigger talk = Volume("KitchenTalkTrigger", root, new Vector3(4f, 1f, 5f), new Vector3(2f, 2f, 1f));
        // The volume sets destroyOnTrigger and requireTattletail, and its event calls Talk on the
        // separate talker object.
        talk.destroyOnTrigger = true;
        talk.conditions.requireTattletail = true;
        talk.onTriggerEvent.AddListener(talker.Talk);
    }

    static void Pickups()
    {
        GameObject pet = QuestItem("Pet", new Vector3(1.5f, 0.8f, 3f), QuestType.BOX_TATTLETAIL, null,
            "Open your present", "Take the pet out of the box", "Pick Up", Actions.PickUpTattletail, Actions.CompleteQuest).gameObject;
        // The pet's model sits under the quest item, so it is active or inactive with the item.
        PetModel(pet.transform);
        // A restart from this quest resumes at the Flashlight spawn (-1.5, 0, 1.5), just in front
        // of the flashlight at z 3.
        QuestItem("Flashlight", new Vector3(-1.5f, 0.8f, 3f), QuestType.GRAB_FLASHLIGHT, "Flashlight",
            "Find a light", "Pick up the flashlight", "Pick Up", Actions.PickUpFlashlight, Actions.CompleteQuest);
        // An egg in each room that GD.eggs names; the living room's and the foyer's come with the
        // hide and seek, the tree's on Christmas.
        Egg("EggSpawner", 1, 5.5f, 0.1f, 4.5f);
        Egg("KidBedroomEgg", 4, -5.5f, 0.1f, 11f);
        Egg("BasementEgg", 5, 12.5f, -2.9f, 6f);
        Egg("BasementStepsEgg", 6, 8f, -1.5f, 3f);
        Egg("ParentsRoomEgg", 7, 7.5f, 0.1f, 13f);
        // Index 8 is only made on Christmas; indices 2 and 3 are made inactive by HideAndSeek.
        if (GD.currentLevel == LevelEnum._8_Christmas) Egg("ChristmasTreeEgg", 8, 3.5f, 0.1f, 1.5f);
    }

    static GameObject Egg(string name, int index, float x, float y, float z, bool shown = true)
    {
        GameObject go = Obj(name, root, x, y, z);
        // An egg made with shown false starts inactive; HideAndSeek hands its two such eggs to the
        // hide quest.
        go.SetActive(shown);
        Add<PropSpawner>(go).eggIndex = index;
        return go;
    }

    static void CareStations()
    {
        // The care quests are one-use items that need the pet; a restart from feeding or grooming
        // resumes at the Kitchen spawn, from charging at the Charger spawn.
        QuestItem("FoodBag", new Vector3(4.5f, 0.9f, 6f), QuestType.FEED_TATTLETAIL, "Kitchen",
            "The pet is hungry", "Feed him from the food bag", "Feed", Actions.FeedTattletail, Actions.CompleteQuest).conditions.requireTattletail = true;
        QuestItem("BrushKit", new Vector3(4.5f, 0.9f, 9f), QuestType.GROOM_TATTLETAIL, "Kitchen",
            "The pet is dirty", "Brush him", "Groom", Actions.GroomTattletail, Actions.CompleteQuest).conditions.requireTattletail = true;
        QuestItem("Batteries", new Vector3(-4.5f, 0.9f, 6f), QuestType.CHARGE_TATTLETAIL, "Charger",
            "The pet is tired", "Charge him", "Charge", Actions.ChargeTattletail, Actions.CompleteQuest).conditions.requireTattletail = true;

        void Station(string name, Vector3 position, string actionText, Actions action)
        {
            Interactable i = Interactive(Box(name, root, position, Vector3.one * 0.5f), actionText, action);
            i.conditions.requireTattletail = true;
            i.holdTime = 1f;
        }
        Station("FoodBowl", new Vector3(4.5f, 0.3f, 7.5f), "Feed", Actions.FeedTattletail);
        Station("Brush", new Vector3(4f, 0.9f, 10f), "Groom", Actions.GroomTattletail);
        Station("Charger", new Vector3(-4f, 0.5f, 7f), "Charge", Actions.ChargeTattletail);

        // The bed completes the quest and then the level, with a 2 s hold time and no
        // self-toggling trigger.
        Interactable bed = Interactive(Box("Bed", root, new Vector3(-4f, 0.5f, 13f), new Vector3(1.5f, 0.6f, 2f)), "Sleep", Actions.CompleteQuest, Actions.CompleteLevel);
        bed.quest = "Bedtime";
        bed.task = "Go to bed";
        bed.holdTime = 2f;
        Quest<QuestInteractable>(bed.gameObject, QuestType.GO_TO_BED);

        GameObject tv = Box("TV", root, new Vector3(-2f, 1f, 8f), new Vector3(1f, 0.7f, 0.3f));
        Interactable watch = Interactive(tv, "Watch");
        watch.quest = "Christmas morning";
        watch.task = "Watch the tape";
        // The Watch interactable carries no actions; the VHS quest sits on the TV as a
        // QuestFinalJumpscare, given a light 1 m above the TV that starts disabled.
        Quest<QuestFinalJumpscare>(tv, QuestType.BRING_VHS_TO_TV).scaryLight = Add<Light>(Obj("ScaryLight", tv.transform, 0f, 1f, 0f), l => l.enabled = false);
    }

    static void Scares()
    {
        // An empty object at z 20, past the hall's end wall at z 17; its head transform is 2.2 m
        // up.
        GameObject statue = Obj("MamaStatue", root, 0f, 0f, 20f);
        Quest<QuestMamaLOS>(statue, QuestType.LOOK_AT_MAMA).questName = "Find out what is at the end of the hall";
        statue.GetComponent<QuestMamaLOS>().headTransform = Obj("mamaTop", statue.transform, 0f, 2.2f, 0f).transform;
        statue.GetComponent<QuestMamaLOS>().playIdleSound = "mama_idle";

        GameObject phone = Box("Phone", root, new Vector3(0f, 1f, 12f), Vector3.one * 0.3f);
        // The phone's Answer interaction starts Hidden; the phone's own Trigger calls
        // OnAnswerPhone.
        Interactive(phone, "Answer").currentState = Interactable.State.Hidden;
        SpookyPhone spooky = Add<SpookyPhone>(phone);
        Add<Trigger>(phone).onTriggerEvent.AddListener(spooky.OnAnswerPhone);
        // The ring volume is an 8 by 3 by 2 m trigger across the hall at z 10, 2 m short of the
        // phone at z 12, and its SpookyPhoneTrigger holds the phone.
        GameObject ring = Obj("PhoneRingTrigger", root, 0f, 1f, 10f);
        ring.layer = LayerMask.NameToLayer("Trigger");
        Add<MeshRenderer>(ring);
        Add<BoxCollider>(ring, c =>
        {
            c.size = new Vector3(8f, 3f, 2f);
            c.isTrigger = true;
        });
        Add<SpookyPhoneTrigger>(ring).phoneRef = spooky;

        GameObject door = Box("ParentsDoor", root, new Vector3(6f, 1f, 12f), new Vector3(0.1f, 2f, 1f));
        Interactive(door, "Knock");
        Add<HouseDoor>(door).doorType = HouseManager.DoorType.ParentsRoom;
        // The mama behind the parents' door, 1 m further in at x 7, starts inactive and is handed
        // to the RoomScare; knocking reaches OnKnock through the door's Trigger.
        GameObject parentsMama = Obj("ParentsRoomMama", root, 7f, 0f, 12f);
        parentsMama.SetActive(false);
        RoomScare scare = Add<RoomScare>(door, r => r.mamaObj = parentsMama);
        Add<Trigger>(door).onTriggerEvent.AddListener(scare.OnKnock);

        FrontDoorScare front = Add<FrontDoorScare>(Obj("FrontDoor", root, 0f, 1f, -3f));
        Trigger frontTrigger = Volume("FrontDoorTrigger", root, new Vector3(-3f, 1f, -1f), new Vector3(2f, 2f, 2f));
        // The front door volume has destroyOnTrigger set, and its event calls the scare's Trigger.
        frontTrigger.destroyOnTrigger = true;
        frontTrigger.onTriggerEvent.AddListener(front.Trigger);
    }

    static void Basement()
    {
        // Local y -2.5 is world -1, in the basement; the grinding sound is a 6 s blank loop.
        GameObject ambience = Obj("BasementAmbience", root, 10f, -2.5f, 6f);
        Add<AudioSource>(ambience, s =>
        {
            s.clip = Clip("basement_grinding", 6f);
            s.loop = true;
        });
        Add<BasementSound>(ambience);
        GameObject basementRadio = Obj("BasementRadio", root, 12f, -2f, 10f);
        Add<AudioSource>(basementRadio, s =>
        {
            s.clip = Clip("basement_radio", 8f);
            s.loop = true;
        });
        Add<AudioSourceCompanion>(basementRadio);
        Add<LocationSoundFilter>(basementRadio);

        GameObject junk = Obj("BasementJunk", root, 11f, -2.5f, 3f);
        GameObject lamp = Obj("StairsLamp", root, 8f, -1f, 2f);
        // The stairs lamp starts inactive; the stairs trigger's toggle sets it active.
        lamp.SetActive(false);
        // The volume spans local z -1 to 11 and y -3 to -0.5, filling the stairwell below the
        // basement door; it needs the pet.
        Trigger stairs = Volume("BasementStairsTrigger", root, new Vector3(8f, -1.75f, 5f), new Vector3(3f, 2.5f, 12f));
        stairs.conditions.requireTattletail = true;
        // It switches itself off rather than being destroyed, as the checkpoint below still runs it.
        stairs.toggleActions.Add(new TriggerActionToggleObject { objectToToggle = lamp, enabled = true });
        stairs.toggleActions.Add(new TriggerActionToggleObject { objectToToggle = stairs.gameObject, enabled = false });
        stairs.soundActions.Add(new TriggerActionPlaySound { soundName = "sting_scary" });
        stairs.soundActions.Add(new TriggerActionPlaySound { soundName = "music_sting_alert", isMusic = true });
        // Besides lamp, sounds and hint, the stairs run the ChargeTattletail action, switch the
        // BasementSteps light on and open the BasementSteps door.
        stairs.actionActions.Add(new TriggerActionAction { actions = new InteractableActions { interactActions = new[] { Actions.ChargeTattletail } } });
        stairs.houseActions.Add(new TriggerActionHouseData
        {
            lights = new[] { new LightData { lightType = HouseManager.LightType.BasementSteps, on = true } },
            doors = new[] { new DoorData { doorType = HouseManager.DoorType.BasementSteps, open = true } },
        });
        stairs.tattletailActions.Add(new TriggerActionTattletail { soundName = "tt_tired" });
        stairs.hintAction.hintText = "Stay close to the light";

        Trigger grinding = Volume("GrindingTrigger", root, new Vector3(10f, -2f, 6f), new Vector3(4f, 3f, 3f));
        // Reaching the grinding completes INVESTIGATE_GRINDING, with the Basement spawn at (10,
        // -3, 4) as checkpoint.
        Quest<QuestTrigger>(grinding.gameObject, QuestType.INVESTIGATE_GRINDING, "Basement").questName = "Find the grinding noise";
        grinding.soundActions.Add(new TriggerActionPlaySound { soundName = "", stopMusic = true });
        // The door list is an empty array, so only the main room light is named.
        grinding.houseActions.Add(new TriggerActionHouseData { lights = new[] { new LightData { lightType = HouseManager.LightType.BasementMainRoom, on = true } }, doors = new DoorData[0] });
        // The checkpoint component lists the junk and the stairs trigger's object, and is run by
        // the same volume that carries the grinding quest.
        CheckpointObjectDeactivate checkpoint = Add<CheckpointObjectDeactivate>(grinding.gameObject);
        checkpoint.objs.Add(junk);
        checkpoint.triggerObjects.Add(stairs.gameObject);
        grinding.onTriggerEvent.AddListener(checkpoint.OnCheckpoint);
    }

    static Candle NewCandle(string name, Transform parent, float x, float z, bool on)
    {
        // Candles stand at local y -2.8, just above the basement floor at -3; each has its own wax
        // material and flame particle system.
        GameObject go = Obj(name, parent, x, -2.8f, z);
        return Add<Candle>(go, c =>
        {
            c.candleRenderer = Add<MeshRenderer>(go, r => r.sharedMaterial = new Material("CandleWax"));
            c.flameParticles = Particles("Flame", go.transform);
            c.startOn = on;
        });
    }

    static void Seance()
    {
        Transform room = Obj("SeanceRoom", root).transform;
        // The pentagram candle starts off while Candle1 and Candle2 start on; Candle3 is under the
        // hidden set, which is inactive.
        Candle pentagram = NewCandle("PentagramCandle", room, 10f, 9f, false);
        GameObject candleSet = Obj("CandleSet", room);
        Candle[] candles = { NewCandle("Candle1", candleSet.transform, 9f, 8f, true), NewCandle("Candle2", candleSet.transform, 11f, 8f, true) };
        GameObject hiddenSet = Obj("HiddenCandleSet", room);
        NewCandle("Candle3", hiddenSet.transform, 9f, 10f, true);
        hiddenSet.SetActive(false);
        ParticleSystem particles = Particles("SeanceParticles", room);
        ParticleSystem particlesB = Particles("SeanceParticlesB", room);
        GameObject vhs = Obj("VHSTape", room, 10f, -2.5f, 9f);
        Add<Animator>(vhs).enabled = false;
        Add<LoopVHSSound>(vhs);
        // The whispers sit under the hidden set, so they are inactive while it is, and the restart
        // quest lists them among sounds to cancel.
        StandaloneSound whispers = Add<StandaloneSound>(Obj("SeanceWhispers", hiddenSet.transform, 10f, -2f, 9f), s =>
        {
            s.soundName = "seance_whispers";
            s.infinite = true;
            s.loopDelay = 4f;
            s.overrideSoundCarryDist = true;
        });
        GameObject seanceLight = Obj("SeanceLight", room, 10f, -1.5f, 9f);
        Add<Light>(seanceLight, l => { l.color = Color.red; l.range = 2f; });
        Add<CandleFlicker>(seanceLight);
        GameObject presents = Obj("Presents", room, 10f, -2.8f, 9f);
        presents.SetActive(false);

        // The four séance quests share these objects: start gets both candle sets, the first
        // particles, the tape and the pentagram candle; restart gets the tape, particles,
        // pentagram candle and whispers; interrupt lists the hidden set to toggle off and the
        // candle set to toggle on; finish gets the red light, presents, tape, both particle
        // systems and the candles.
        Quest<QuestStartSeance>(Obj("SeanceStart", room), QuestType.START_SEANCE, null, q =>
        {
            q.questName = "Start the seance";
            q.songName = "music_seance";
            q.candleSetOff = candleSet;
            q.candleSetHidden = hiddenSet;
            q.particles = particles;
            q.vhs = vhs;
            q.pentagramCandle = pentagram;
        });
        Quest<QuestRestartSeance>(Obj("SeanceRestart", room), QuestType.RESTART_SEANCE_1, null, q =>
        {
            q.questName = "Keep the seance going";
            q.vhs = vhs;
            q.particles = particles;
            q.pentagramCandle = pentagram;
            q.soundsToCancel.Add(whispers);
        });
        Quest<QuestInterruptSeance>(Obj("SeanceInterrupt", room), QuestType.FIND_HIDDEN_CANDLE, null, q =>
        {
            q.questName = "Something is coming";
            q.candlesToToggleOff.Add(hiddenSet);
            q.candlesToToggleOn.Add(candleSet);
        });
        Quest<QuestFinishSeance>(Obj("SeanceFinish", room), QuestType.FINISH_SEANCE, null, q =>
        {
            q.questName = "Finish the seance";
            q.lights = new List<GameObject> { seanceLight };
            q.presentsHolder = presents;
            q.objectsToDeactivate = new List<GameObject> { vhs };
            q.particles = particles;
            q.particlesB = particlesB;
            // Candle3 is left out: the finish quest gets only the two visible candles and the
            // pentagram candle.
            q.candles = new[] { candles[0], candles[1], pentagram };
        });
    }

    static void HideAndSeek()
    {
        GameObject convo = Obj("ConvoSpeakers", root, 7f, 1f, 12f);
        // The parents' conversation starts inactive; the listen volume at x 5 toggles it on and
        // the stop volume by the bedroom spawn toggles it off.
        convo.SetActive(false);
        Add<TattleConvo>(convo).audioClips.AddRange(new[] { "mom", "dad" });
        Trigger listen = Volume("ConversationTrigger", root, new Vector3(5f, 1f, 12f), new Vector3(2f, 2f, 2f));
        // The Hallway checkpoint spawn is at (0, 0, 12).
        Quest<QuestTrigger>(listen.gameObject, QuestType.INVESTIGATE_CONVERSATION, "Hallway").questName = "Listen at the parents' door";
        listen.toggleActions.Add(new TriggerActionToggleObject { objectToToggle = convo, enabled = true });
        Volume("ConvoStopTrigger", root, new Vector3(-4f, 1f, 11f), new Vector3(2f, 2f, 1f))
            .toggleActions.Add(new TriggerActionToggleObject { objectToToggle = convo, enabled = false });

        GameObject friend = Obj("Friend", root, -3f, 0.5f, 6.5f);
        // The friend is a pet model at (-3, 0.5, 6.5); the first hidden egg is made inactive at
        // the same spot.
        PetModel(friend.transform);
        GameObject egg = Egg("HideEgg", 2, -3f, 0.1f, 6.5f, false);
        GameObject eggB = Egg("HideEggB", 3, 1f, 0.1f, -1.5f, false);
        // Hide and seek's checkpoint is the Bedroom spawn at (-4, 0, 10); the quest waits 5 s and
        // gets the friend and both hidden eggs.
        Quest<QuestHide>(Obj("HideAndSeek", root), QuestType.HIDE_1, "Bedroom", q =>
        {
            q.questName = "Play hide and seek";
            q.subName = "Close your eyes and count";
            q.createSpawner = true;
            q.mamaConversation = true;
            q.secondsToWait = 5;
            q.friendToHide = friend;
            q.eggToActivate = egg;
            q.secondaryEggToActivate = eggB;
        });

        GameObject hidden = Box("HiddenFriend", root, new Vector3(-5f, 0.3f, 3f), Vector3.one * 0.5f);
        PetModel(hidden.transform);
        Interactable found = Interactive(hidden, "Found you!", Actions.CompleteQuest);
        found.quest = "Find your friend";
        found.task = "Listen for the giggles";
        // The hidden friend's Trigger targets its own object with enabled true and sets its
        // interaction state to Hidden.
        Add<Trigger>(hidden).toggleActions.Add(new TriggerActionToggleObject { objectToToggle = hidden, enabled = true, toggleInteractibleState = true, newInteractableState = Interactable.State.Hidden });
        // SEEK_1 has no checkpoint and sits on the same object as the Found you! interactable.
        Quest<QuestSeek>(hidden, QuestType.SEEK_1);
    }

    static void Quest<T>(GameObject go, QuestType type, string checkpoint, System.Action<T> init) where T : QuestBase
    {
        init(Quest<T>(go, type, checkpoint));
    }

    static void Recolor()
    {
        Add<RecolorManager>(Obj("RecolorManager", root), r =>
        {
            // All three entries take PetFur as the original, also by its name; ORIGINAL maps
            // PetFur to itself, and YELLOW starts stored.
            r.storedColor = RecolorType.YELLOW;
            r.recolorInfo.Add(new RecolorData { colorType = RecolorType.YELLOW, originalMaterial = PetFur, originalString = "PetFur", newMaterial = new Material("PetFurYellow") });
            r.recolorInfo.Add(new RecolorData { colorType = RecolorType.TEAL, originalMaterial = PetFur, originalString = "PetFur", newMaterial = new Material("PetFurTeal") });
            r.recolorInfo.Add(new RecolorData { colorType = RecolorType.ORIGINAL, originalMaterial = PetFur, originalString = "PetFur", newMaterial = PetFur });
        });
    }
}
