// The Unity player's part: builds what the game's scenes and prefabs hold (objects, wired fields and
// buttons, hidden panels), as the editor's scene files would. Sprites and sounds are blank placeholders.
using System.Collections.Generic;
using System.IO;
using ConcGame;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// Builds every scene in code. Start registers one builder per scene name with Engine. Boot creates
/// the managers, the player prefabs and the whole menu UI, and Map lays out a hub and ten jumps.
/// The helpers below put each component on its own named child object, so the same name, such as
/// "Title", can appear under many parents.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layer for solid level geometry, that is floors and doors. Start maps the name "World" to
    /// this number.
    /// </summary>
    public const int WorldLayer = 9;
    /// <summary>
    /// Boot copies this to GameServer. Program's --master option replaces it before Start runs.
    /// </summary>
    public static string masterServerURL = "http://127.0.0.1:8080/server/api";
    /// <summary>
    /// Program's --no-steam option clears this. When it is false, Boot builds no Steam objects and
    /// steamCore stays null.
    /// </summary>
    public static bool steam = true;

    /// <summary>Fills the layer table, points the data path, registers the scenes and loads the first one.</summary>
    public static void Start(string dataPath, string firstScene = "Boot")
    {
        // The names are filled in before any scene loads. They match the raw numbers the builders
        // assign: 8 for the player and WorldLayer for floors and doors.
        LayerMask.layers["Default"] = 0;
        LayerMask.layers["Player"] = 8;
        LayerMask.layers["World"] = WorldLayer;
        LayerMask.layers["Debris"] = 10;
        // Creates the folder if it is missing, so Application.dataPath always names an existing
        // directory.
        Directory.CreateDirectory(dataPath);
        Application.dataPath = dataPath;
        Engine.scenes["Boot"] = Boot;
        // Menu builds nothing of its own, because its UI was made in Boot and kept across scene
        // loads.
        Engine.scenes["Menu"] = delegate { };
        // Map1 and Map2 get an identical layout; only the scene file name stored in MapHUB
        // differs.
        Engine.scenes["Map1"] = () => Map("Map1");
        Engine.scenes["Map2"] = () => Map("Map2");
        Engine.scenes["Screenshots"] = Screenshots;
        Engine.LoadScene(firstScene);
        // Starting at Boot runs Boot and then Menu. Any other first scene loads alone, without
        // Boot's managers, prefabs or UI.
        if (firstScene == "Boot") Engine.LoadScene("Menu");
    }

    /// <summary>
    /// Parents with worldPositionStays false, so positions set later on the child are relative to
    /// its parent. An object created inactive stays hidden until something activates it.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }
    static T Add<T>(string name, GameObject parent, bool active = true) where T : Component { return Obj(name, parent, active).AddComponent<T>(); }
    static Text Label(string name, GameObject parent, string text = "") { var t = Add<Text>(name, parent); t.text = text; return t; }
    static Button Btn(string name, GameObject parent, UnityAction onClick)
    {
        var b = Add<Button>(name, parent);
        // A null handler leaves the button with no listener; the map card's Play button is built
        // this way.
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }
    static InputField Field(string name, GameObject parent, string text) { var f = Add<InputField>(name, parent); f.text = text; return f; }
    static Slider SliderOf(string name, GameObject parent, float max, UnityAction<float> onChange)
    {
        var s = Add<Slider>(name, parent);
        s.maxValue = max;
        // maxValue is set first so that the starting value of 1 is checked against the intended
        // range. The listener is attached afterwards, so this starting value calls no handler.
        s.value = 1f;
        s.onValueChanged.AddListener(onChange);
        return s;
    }
    static BoxCollider Box(string name, GameObject parent, Vector3 position, Vector3 size, bool trigger, int layer = 0)
    {
        var c = Add<BoxCollider>(name, parent);
        // The position is local, so it is an offset from the parent; for example, a jump's floor
        // centre sits 10 units along z from the jump's origin.
        c.transform.localPosition = position;
        c.size = size;
        c.isTrigger = trigger;
        c.gameObject.layer = layer;
        return c;
    }
    static void Switch(GameObject hide, GameObject show)
    {
        // Hides the first object, then shows the second. Menu buttons use this to move from panel
        // to panel.
        hide.SetActive(false);
        show.SetActive(true);
    }

    static MapInformation MapInfo(string name, string file, string unlock, params MapSkillType[] skills)
    {
        var mi = new MapInformation { mapName = name, mapFile = file, unlockRequirement = unlock, supportedSkills = new List<MapSkillType>(skills) };
        // Builds ten screenshots and ten par entries, one per jump, matching the ten jumps Map
        // builds. MapManager counts a map's jumps by this screenshot list. Every jump gets the
        // same par: 2 concs, 2 rockets and 3 jumps.
        for (int i = 0; i < 10; i++)
        {
            mi.jumpScreenShots.Add(new Sprite());
            mi.parStats.Add(new MapJumpParStats { consumedConcs = 2, consumedRockets = 2, consumedJumps = 3 });
        }
        return mi;
    }

    static void Boot()
    {
        Obj("InitialLoad").AddComponent<InitialLoad>();
        Obj("GameInputManager").AddComponent<GameInputManager>();
        // Inactive holder for prefab templates. Everything under it stays out of play while the
        // holder is off, even with its own active flag set.
        var prefabs = Obj("Prefabs", null, false);
        var server = Obj("GameServer").AddComponent<GameServer>();
        // Leaving a game returns to the Menu scene.
        server.offlineScene = "Menu";
        server.masterServerURL = masterServerURL;
        server.playerPrefab = Player(prefabs);
        var mapManager = Obj("MapManager").AddComponent<MapManager>();
        // Training (Map1) has no unlock requirement. Advanced (Map2) needs Map1 completed first
        // and does not list BHOP among its skills.
        mapManager.maps = new List<MapInformation>
        {
            MapInfo("Training", "Map1", string.Empty, MapSkillType.CONC, MapSkillType.ROCKET, MapSkillType.BHOP),
            MapInfo("Advanced", "Map2", "Map1", MapSkillType.CONC, MapSkillType.ROCKET)
        };
        // Stays null without Steam. Menus checks for null before giving SteamCore the connecting
        // message.
        SteamCore steamCore = null;
        if (steam)
        {
            var steamObject = Obj("Steam");
            steamObject.AddComponent<SteamManager>();
            steamCore = steamObject.AddComponent<SteamCore>();
            steamCore.server = server;
        }
        Obj("TestTools").AddComponent<TestTools>();
        // Menu camera, placed 2 units up and 10 units back from the origin.
        Add<Camera>("MenuCamera", null).transform.position = new Vector3(0f, 2f, -10f);
        Menus(server, mapManager, steamCore);
        // Marks everything built so far (managers, prefabs and UI) to survive scene loads. Objects
        // built by later scenes are not marked.
        foreach (var go in Engine.objects) Object.DontDestroyOnLoad(go);
    }

    static GameObject Player(GameObject prefabs)
    {
        var player = Obj("Player", prefabs);
        // Layer 8 is named "Player" in Start's table.
        player.layer = 8;
        player.AddComponent<NetworkIdentity>();
        player.AddComponent<CharacterController>();
        player.AddComponent<AudioSource>();
        // The view camera and the animated model are children, so they move with the player.
        var view = Obj("PlayerView", player);
        view.AddComponent<Camera>();
        view.AddComponent<PostProcessingBehaviour>();
        var model = Obj("Model", player);
        model.AddComponent<Animator>();
        Add<SkinnedMeshRenderer>("Body", model);
        var cpm = player.AddComponent<CPMPlayer>();
        cpm.playerView = view.transform;
        cpm.model = model;
        cpm.menuProcessingProfile = new PostProcessingProfile();
        cpm.normalProcessingProfile = new PostProcessingProfile();
        // A single blank clip is shared by every explode and bounce sound array below.
        var sounds = new[] { new AudioClip() };
        // Shockwave and Explosion are each built once and shared by the local and ghost
        // projectiles.
        var shockwave = Obj("Shockwave", prefabs);
        shockwave.AddComponent<Shockwave>();
        var explosion = Obj("Explosion", prefabs);
        explosion.AddComponent<ParticleSystem>();

        // The local conc has a rigidbody and a 0.3-unit trigger box. ConcThrow receives it as the
        // prefab it throws.
        var concObject = Obj("Conc", prefabs);
        concObject.AddComponent<Rigidbody>();
        concObject.AddComponent<AudioSource>();
        var conc = concObject.AddComponent<Conc>();
        conc.explodeSounds = conc.bounceSounds = sounds;
        conc.prefabShockwave = shockwave;
        Box("Collider", concObject, Vector3.zero, new Vector3(0.3f, 0.3f, 0.3f), true);
        Add<MeshRenderer>("Model", concObject);
        player.AddComponent<ConcThrow>().prefabConc = concObject;

        var rocketObject = Obj("Rocket", prefabs);
        var rocket = rocketObject.AddComponent<Rocket>();
        // Speed is set only on the local rocket; the ghost rocket's NetworkRocket gets no speed
        // here.
        rocket.speed = 25f;
        rocket.explodeSounds = sounds;
        rocket.prefabExplosion = explosion;
        Add<ParticleSystem>("Trail", rocketObject);
        Add<MeshRenderer>("Model", rocketObject);
        player.AddComponent<RocketLauncher>().prefabRocket = rocketObject;

        player.AddComponent<PlayerSimulator>();
        player.AddComponent<PlayerNetworking>();

        // Ghost projectiles carry NetworkIdentity and NetworkTransform so the server can spawn
        // them and sync their movement. ConcThrowNetworking spawns this one with the thrower's
        // authority.
        var ghostConc = Obj("GhostConc", prefabs);
        ghostConc.AddComponent<NetworkIdentity>();
        ghostConc.AddComponent<NetworkTransform>();
        var networkConc = ghostConc.AddComponent<NetworkConc>();
        networkConc.explodeSounds = networkConc.bounceSounds = sounds;
        networkConc.prefabShockwave = shockwave;
        Add<MeshRenderer>("Model", ghostConc);
        player.AddComponent<ConcThrowNetworking>().prefabGhostConc = ghostConc;

        var ghostRocket = Obj("GhostRocket", prefabs);
        ghostRocket.AddComponent<NetworkIdentity>();
        ghostRocket.AddComponent<NetworkTransform>();
        var networkRocket = ghostRocket.AddComponent<NetworkRocket>();
        networkRocket.explodeSounds = sounds;
        networkRocket.prefabExplosion = explosion;
        Add<ParticleSystem>("Trail", ghostRocket);
        Add<MeshRenderer>("Model", ghostRocket);
        player.AddComponent<RocketLauncherNetworking>().prefabGhostRocket = ghostRocket;
        return player;
    }

    /// <summary>
    /// Shared builder for map lists. The row template is an inactive child of the list, and the
    /// given callback fills it in. One builder serves the singleplayer cards and the multiplayer
    /// and change-map rows.
    /// </summary>
    static UIMapList MapList(string name, GameObject parent, MapManager mapManager, System.Action<GameObject, UIMapList> template)
    {
        var list = Add<UIMapList>(name, parent);
        list.mapManager = mapManager;
        list.template = Obj("MapRow", list.gameObject, false);
        template(list.template, list);
        return list;
    }

    static void MapRow(GameObject row, UIMapList list)
    {
        // Plain row used by both the create-game list and the change-map list: a button and a name
        // label.
        var mapUI = row.AddComponent<MapUIMP>();
        mapUI.mapList = list;
        mapUI.button = row.AddComponent<Button>();
        mapUI.mapName = Label("Name", row);
    }

    static void Menus(GameServer server, MapManager mapManager, SteamCore steamCore)
    {
        var ui = Obj("UI");
        // UIMaster gets a reference to every panel built below.
        var uim = ui.AddComponent<UIMaster>();
        uim.server = server;
        // Every menu panel starts hidden, the main menu included. The Settings holder is the
        // exception: it is active while its panel starts hidden.
        var main = uim.mainMenu = Obj("MainMenu", ui, false);
        Label("Title", main, "CONC JUMP");
        var selectSkill = uim.selectSkillMenu = Obj("SelectSkill", ui, false);
        var sp = uim.singleplayerMenu = Obj("SingleplayerMenu", ui, false);
        var mp = uim.multiplayerMenu = Obj("MultiplayerMenu", ui, false);
        var replays = uim.replaysMenu = Obj("ReplaysMenu", ui, false);
        var settingsObject = Obj("Settings", ui);
        var settingsPanel = uim.settingsMenu = Obj("SettingsPanel", settingsObject, false);
        // Singleplayer goes through skill selection first; SelectSkillMenu holds the singleplayer
        // panel that comes next.
        Btn("Singleplayer", main, () => Switch(main, selectSkill));
        Btn("Multiplayer", main, () => Switch(main, mp));
        Btn("Replays", main, () => Switch(main, replays));
        Btn("Settings", main, () => Switch(main, settingsPanel));

        // Select skill
        var skill = selectSkill.AddComponent<SelectSkillMenu>();
        skill.selectSkillMenu = selectSkill;
        skill.singlePlayerMenu = sp;
        Label("Title", selectSkill, "SELECT SKILL");
        // Each skill button passes its skill to SetSkillType as a lowercase name.
        skill.concButton = Btn("Conc", selectSkill, () => skill.SetSkillType("conc"));
        skill.rocketButton = Btn("Rocket", selectSkill, () => skill.SetSkillType("rocket"));
        skill.bhopButton = Btn("Bhop", selectSkill, () => skill.SetSkillType("bhop"));

        // Singleplayer: a card a map
        var spMenu = sp.AddComponent<SingleplayerMenu>();
        spMenu.mapManager = mapManager;
        spMenu.server = server;
        spMenu.selectSkillMenu = selectSkill;
        Btn("Back", sp, () => Switch(sp, main));
        // Each card is renamed "MapCard" and carries ten jump images, one per jump. Each image is
        // a button with title, "done" tick and timer labels, followed by a lock label.
        MapList("Maps", sp, mapManager, (card, list) =>
        {
            card.name = "MapCard";
            var mapUI = card.AddComponent<MapUI>();
            mapUI.spMenu = spMenu;
            mapUI.mapTitle = Label("Title", card);
            mapUI.jumpsCompleted = Label("Completed", card);
            mapUI.totalTime = Label("Time", card);
            mapUI.totalFails = Label("Fails", card);
            mapUI.totalConsumed = Label("Consumed", card);
            mapUI.playButton = Btn("Play", card, null);
            mapUI.screenshots = new List<Image>();
            for (int i = 1; i <= 10; i++)
            {
                var shot = Add<Image>("Jump" + i, card);
                shot.gameObject.AddComponent<Button>();
                Label("Title", shot.gameObject);
                Label("Tick", shot.gameObject, "done");
                Label("Timer", shot.gameObject);
                mapUI.screenshots.Add(shot);
            }
            mapUI.lockScreen = Label("Lock", card, "LOCKED").gameObject;
        });

        // Multiplayer
        var mpMenu = mp.AddComponent<MultiplayerMenu>();
        mpMenu.uiMaster = uim;
        mpMenu.server = server;
        var serverList = Obj("ServerList", mp);
        // Inactive template row for the server list. Its Select button passes this template's own
        // entry to SelectServer.
        var serverRow = mpMenu.prefabServerListEntry = Obj("ServerRow", serverList, false);
        var entry = serverRow.AddComponent<ServerListEntry>();
        entry.serverName = Label("Name", serverRow);
        entry.map = Label("Map", serverRow);
        entry.playerCount = Label("Players", serverRow);
        Btn("Select", serverRow, () => mpMenu.SelectServer(entry));
        // One connecting panel is shared by UIMaster, MultiplayerMenu and, when Steam is on,
        // SteamCore. Its Cancel button stops the join and then hides the panel.
        var connecting = uim.connectingMessage = mpMenu.connectingMessage = Obj("Connecting", ui, false);
        Label("Text", connecting, "Connecting...");
        Btn("Cancel", connecting, () => { mpMenu.CancelJoiningServer(); connecting.SetActive(false); });
        if (steamCore != null) steamCore.uiConnectingMessage = connecting;
        // Direct join defaults to the local machine on port 7777.
        mpMenu.joinIP = Field("JoinIP", mp, "127.0.0.1");
        mpMenu.joinPort = Field("JoinPort", mp, "7777");
        // The error panel starts hidden inside the multiplayer panel; UIMaster and MultiplayerMenu
        // share it.
        var error = uim.errorMessage = Obj("Error", mp, false);
        mpMenu.errorMessage = error.AddComponent<ErrorMessage>();
        mpMenu.errorMessage.errorText = Label("Text", error);
        // Create-game defaults: a server name, 8 players, an empty password and the ListServer
        // toggle on.
        mpMenu.inputServerName = Field("ServerName", mp, "Conc Server");
        mpMenu.inputMaxPlayers = Field("MaxPlayers", mp, "8");
        mpMenu.inputPassword = Field("Password", mp, string.Empty);
        mpMenu.inputListServer = Add<Toggle>("ListServer", mp);
        mpMenu.inputListServer.isOn = true;
        mpMenu.mapList = MapList("CreateMaps", mp, mapManager, MapRow);
        Btn("Refresh", mp, mpMenu.Refresh);
        Btn("Join", mp, mpMenu.JoinSelectedServer);
        Btn("DirectJoin", mp, mpMenu.DirectJoinHost);
        Btn("JoinLocalhost", mp, mpMenu.DebugJoinLocalhost);
        Btn("CreateGame", mp, mpMenu.CreateGame);
        Btn("Back", mp, () => Switch(mp, main));

        // Replays
        var replayOverlay = uim.replayOverlay = Add<ReplayOverlay>("ReplayOverlay", ui, false);
        replayOverlay.message = Label("Message", replayOverlay.gameObject);
        replayOverlay.gameObject.AddComponent<Button>().onClick.AddListener(replayOverlay.OnClickOverlay);
        var replayList = Add<UIReplayList>("ReplayList", replays);
        replayList.spMenu = spMenu;
        replayList.replayOverlay = replayOverlay;
        // Inactive replay row template, holding a button and a name label and pointing back at its
        // list.
        replayList.template = Obj("ReplayRow", replayList.gameObject, false);
        var replayRow = replayList.template.AddComponent<ReplayUI>();
        replayRow.list = replayList;
        replayRow.button = replayList.template.AddComponent<Button>();
        replayRow.mapName = Label("Name", replayList.template);
        // Watch is wired to the list rather than to a row.
        Btn("Watch", replays, replayList.WatchReplay);
        Btn("Back", replays, () => Switch(replays, main));

        // Settings: the component stays active, its panel is shown from the main menu
        var settings = settingsObject.AddComponent<SettingsMenu>();
        settings.baseMenu = settingsPanel;
        // Sensitivity runs up to 2, and music and sound up to 1. All three start at 1.
        settings.sensitivitySlider = SliderOf("Sensitivity", settingsPanel, 2f, settings.SetSensitivity);
        settings.musicSlider = SliderOf("Music", settingsPanel, 1f, settings.SetMusicVolume);
        settings.soundSlider = SliderOf("Sound", settingsPanel, 1f, settings.SetSoundVolume);
        var picker = Add<ResolutionPicker>("Resolution", settingsPanel);
        picker.resolutionText = Label("Text", picker.gameObject);
        Btn("PrevResolution", picker.gameObject, picker.LastResolution);
        Btn("NextResolution", picker.gameObject, picker.NextResolution);
        picker.applyButton = Btn("Apply", picker.gameObject, picker.Apply).gameObject;
        settings.fullscreenToggle = Add<Toggle>("Fullscreen", settingsPanel);
        // Set before the listener is attached, so FullscreenChanged is not called for this
        // starting value.
        settings.fullscreenToggle.isOn = true;
        settings.fullscreenToggle.onValueChanged.AddListener(picker.FullscreenChanged);
        // Builds one row for each KeySetter option. The first four characters of the option name
        // are dropped for the row name and title. Clicking the row calls BeginSetKey.
        foreach (KeySetter.KeyBindOption option in System.Enum.GetValues(typeof(KeySetter.KeyBindOption)))
        {
            var row = Obj("Key_" + option.ToString().Substring(4), settingsPanel);
            var setter = row.AddComponent<KeySetter>();
            setter.bind = option;
            setter.title = Label("Title", row, option.ToString().Substring(4));
            setter.keyText = Label("Key", row);
            row.AddComponent<Button>().onClick.AddListener(setter.BeginSetKey);
        }
        Btn("Back", settingsPanel, () => Switch(settingsPanel, main));

        // Loading
        uim.loadingMenu = Obj("Loading", ui, false);
        uim.loadingMenu.AddComponent<LoadingMenuAnimCallback>();
        Label("Text", uim.loadingMenu, "Loading...");
        Add<UIAnimRotate>("Icon", uim.loadingMenu);

        // HUD: active at boot, it subscribes in Start and hides itself
        var hud = uim.HUD = Add<HUD>("HUD", ui);
        var hudObject = hud.gameObject;
        hud.concDisplayIcon = Add<Image>("ConcIcon", hudObject);
        hud.concCounter = Label("ConcCount", hudObject);
        hud.jumpCounter = Label("JumpNumber", hudObject);
        hud.failCounter = Label("FailCount", hudObject);
        hud.jumpTimer = Label("JumpTimer", hudObject);
        hud.itemsConsumedCounter = Label("Consumed", hudObject);
        hud.ready = Label("Ready", hudObject);
        // The center message and the jump entry are inactive templates. The jump entry sits inside
        // an active JumpList holder.
        hud.prefabCenterMessage = Obj("CenterMessage", hudObject, false);
        hud.prefabCenterMessage.AddComponent<Animator>();
        Label("Text", hud.prefabCenterMessage);
        hud.prefabJumpListEntry = Add<Text>("JumpEntry", Obj("JumpList", hudObject), false).gameObject;

        // Escape menu with the change-map list
        var escape = uim.escapeMenu = Add<EscapeMenu>("EscapeMenu", ui, false);
        var escapeObject = escape.gameObject;
        escape.server = server;
        Btn("Resume", escapeObject, escape.ResumeGame);
        Btn("QuitToMenu", escapeObject, escape.QuitToMainMenu);
        escape.gotoHUBButton = Btn("GoToHUB", escapeObject, escape.GoToHUB).gameObject;
        // Change Skill hides the escape menu before showing skill selection.
        escape.changeSkillButton = Btn("ChangeSkill", escapeObject, () => { escape.HideMenu(); skill.Show(); }).gameObject;
        // The change-map panel starts hidden under the escape menu until the ChangeMap button
        // activates it.
        var changeMap = Add<ChangeMapMenu>("ChangeMapMenu", escapeObject, false);
        changeMap.server = server;
        changeMap.mapList = MapList("ChangeMaps", changeMap.gameObject, mapManager, MapRow);
        Btn("ChangeMapGo", changeMap.gameObject, changeMap.OnClickChangeMap);
        escape.changeMapButton = Btn("ChangeMap", escapeObject, () => changeMap.gameObject.SetActive(true)).gameObject;

        // Jump complete: a click on the banner shows the dialog
        var jc = uim.jumpCompleteOverlay = Add<JumpCompleteOverlay>("JumpComplete", ui, false);
        var jcObject = jc.gameObject;
        jcObject.AddComponent<Button>().onClick.AddListener(jc.OnClickOverlay);
        jc.hud = hud;
        jc.topBanner = Obj("Banner", jcObject);
        jc.message = Label("Message", jc.topBanner);
        jc.completeTime = Label("Time", jc.topBanner);
        jc.saveMessage = Label("SaveMessage", jcObject);
        // The dialog starts hidden inside the hidden overlay, while the banner is active and so
        // appears whenever the overlay does.
        jc.completeDialog = Obj("Dialog", jcObject, false);
        jc.statTimeUI = Label("StatTime", jc.completeDialog);
        jc.statFailsUI = Label("StatFails", jc.completeDialog);
        jc.statConcsUI = Label("StatItems", jc.completeDialog);
        jc.nextButton = Btn("Next", jc.completeDialog, jc.OnClickNextJump).gameObject;
        Btn("Retry", jc.completeDialog, jc.OnClickRetryJump);
        Btn("MainMenu", jc.completeDialog, jc.OnClickMainMenu);
        // Both lists are left empty, so no star images or star labels exist.
        jc.stars = new List<Image>();
        jc.starStats = new List<Text>();

        var levelComplete = uim.levelCompleteOverlay = Add<LevelCompleteOverlay>("LevelComplete", ui, false);
        Label("Text", levelComplete.gameObject, "Level Complete!");
        Btn("ReturnToMenu", levelComplete.gameObject, levelComplete.ReturnToMenu);

        // Chat
        var chat = uim.chatUI = Add<ChatUI>("Chat", ui);
        chat.chat = Label("Text", chat.gameObject);
        uim.chatInput = Field("ChatInput", chat.gameObject, string.Empty);
        Btn("Send", chat.gameObject, uim.SendChat);
    }

    /// <summary>A map: the hub (spawn at the origin, portals behind doors, the networked hub) and ten jumps.</summary>
    static MapHUB Map(string sceneFile)
    {
        // The hub sits at the world origin and holds the floor, portals and doors as children.
        var hubObject = Obj("Hub");
        var hub = hubObject.AddComponent<MapHUB>();
        hub.sceneFile = sceneFile;
        hub.spawnPoint = Obj("HubSpawn", hubObject);
        // Centre (12,-1.5,5) and size 40x1x30 give a floor spanning x -8 to 32 and z -10 to 20,
        // with its top at y -1. That covers all ten portals, which run from x 0 to 27.
        Box("HubFloor", hubObject, new Vector3(12f, -1.5f, 5f), new Vector3(40f, 1f, 30f), false, WorldLayer);
        for (int i = 0; i < 10; i++)
        {
            // Portal i+1 is a trigger at x = 3i; for example, Portal4 sits at x 9 and sends the
            // player to jump 4.
            var portal = Box("Portal" + (i + 1), hubObject, new Vector3(3f * i, 0f, 5f), new Vector3(1f, 2f, 1f), true);
            portal.gameObject.AddComponent<TeleportToJump>().targetJump = i + 1;
            // Each door is a larger solid box on the same spot, enclosing its portal. Only Door1
            // starts inactive, so at first only jump 1 can be reached. hub.doors[i] is Door i+1.
            var door = Box("Door" + (i + 1), hubObject, new Vector3(3f * i, 0f, 5f), new Vector3(1.8f, 2.2f, 1.8f), false, WorldLayer).gameObject;
            door.SetActive(i > 0);
            hub.doors.Add(door);
        }
        // Networked part of the hub, with its own NetworkIdentity.
        var net = Obj("NetHUB", hubObject);
        net.AddComponent<NetworkIdentity>();
        net.AddComponent<NetworkedMapHUB>();
        for (int j = 1; j <= 10; j++)
        {
            var jump = Obj("Jump" + j);
            // Jump j is placed at z = 100j; for example, Jump3 is at z 300, far from the hub and
            // from the other jumps.
            jump.transform.position = new Vector3(0f, 0f, 100f * j);
            // The spawn point is the jump's origin, the same spot as the conc pickup.
            Obj("SpawnPoint", jump);
            // The floor spans local z -2 to 22, is 4 wide and has its top at y -1, level with the
            // hub floor.
            Box("Floor", jump, new Vector3(0f, -1.5f, 10f), new Vector3(4f, 1f, 24f), false, WorldLayer);
            // The end trigger at local z 21 lies just inside the floor's far end and sends the
            // player back to the hub.
            Box("End", jump, new Vector3(0f, 0f, 21f), new Vector3(4f, 2f, 1f), true).gameObject.AddComponent<TeleportToHUB>();
            // A wide trigger 8 units below the origin catches anything that falls off the floor.
            Box("Fail", jump, new Vector3(0f, -8f, 10f), new Vector3(100f, 2f, 120f), true).gameObject.AddComponent<Teleport>();
            var pickup = Box("ConcPickup", jump, Vector3.zero, new Vector3(1f, 2f, 1f), true).gameObject;
            pickup.AddComponent<AudioSource>();
            pickup.AddComponent<ConcPickup>().model = Obj("Model", pickup).transform;
            // Only jump 2 gets a Push trigger, at local z 8, with a force of 15 along +z.
            if (j == 2) Box("Push", jump, new Vector3(0f, 0f, 8f), new Vector3(4f, 2f, 2f), true).gameObject.AddComponent<Push>().force = new Vector3(0f, 0f, 15f);
            // hub.jumps[j-1] is Jump j.
            hub.jumps.Add(jump);
        }
        return hub;
    }

    static void Screenshots()
    {
        // Builds the Map1 layout plus a Screenshotter with the hub and its own camera. Started as
        // the first scene, it runs without Boot's managers and UI.
        var hub = Map("Map1");
        var shot = Obj("Screenshotter").AddComponent<Screenshotter>();
        shot.hub = hub;
        shot.cam = Add<Camera>("ScreenshotCamera", null);
    }
}
