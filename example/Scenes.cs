using System.Linq;
using Monetisation;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The three scenes, built in code with their objects wired as the inspector would.
/// </summary>
public static class Scenes
{
    static readonly string[] Sounds =
    {
        "SFX_GUI_Ability_LoadoutSwap_01", "SFX_GUI_Ability_SelectSet_01", "SFX_GUI_BackSelect_01", "SFX_GUI_BattleSelect_01",
        "SFX_GUI_Generic_BackSelect_01", "SFX_GUI_Generic_BuySelect_01", "SFX_GUI_Generic_CoinsSelect_01", "SFX_GUI_Generic_Swipe_02",
        "SFX_GUI_Generic_Unlock_01", "SFX_NPC_Monster_Death_01", "SFX_Pla_Attack_01", "SFX_Pla_Attack_02", "SFX_Pla_Attack_03",
        "SFX_Pla2_Death_01", "SFX_Pla2_Death_02"
    };

    static readonly string[] Music = { "WS_MenuMusic_01", "WS_CombatMusic_02_WinSting_01", "WS_CombatMusic_02_LoseSting_02_v2" };

    public static void Splash()
    {
        var splash = Obj("SplashUI").AddComponent<SplashUI>();
        splash.sceneToLoad = "Title";
        Label("SplashTitle", splash.transform, "TWO-PLAYER RACING GAME");
    }

    public static void Title()
    {
        var gold = Load<Item>("items/upgradecurrency");

        // Persistent managers
        var managers = Obj("GameManager");
        var balancing = managers.AddComponent<GeneralBalancing>();
        balancing.playerStats = Load<PlayerStats>("balancing/PlayerStats");
        balancing.enemyStats = Load<EnemyStats>("balancing/EnemyStats");
        balancing.startingLoadout = Load<AbilityLoadout>("balancing/StartingLoadout");
        balancing.constants = Load<Constants>("balancing/Constants");
        var game = managers.AddComponent<GameManager>();
        game.startingInventory = Load<Inventory>("data/StartingInventory");
        game.startingSaveData = Load<SaveData>("data/StartingSaveData");
        game.startingItems = new[] { "basicchest" };
        managers.AddComponent<PlayerPrefsManager>();
        var sfx = Obj("SFX", managers.transform);
        sfx.AddComponent<AudioSource>();
        sfx.AddComponent<AudioManager>().clips = Sounds
            .Concat(Resources.LoadAll<Ability>("abilities").Select(x => x.soundName))
            .Select(x => Resources.Load<AudioClip>("sounds/" + x)).ToArray();
        MusicPlayer(Music[0], Music[0]);
        var equipment = managers.AddComponent<EquipmentManager>();
        equipment.hairIconsMale = Sprites("hair_male", 3);
        equipment.hairIconsFemale = Sprites("hair_female", 3);
        equipment.bodyIcons = Sprites("body", 3);
        equipment.handsIcons = Sprites("hands", 3);
        equipment.legsIcons = Sprites("pants", 3);
        equipment.feetIcons = Sprites("boots", 3);
        equipment.weaponIcons = Sprites("weapon", 3);

        var launcherObject = Obj("PhotonLauncher");
        var launcher = launcherObject.AddComponent<PhotonLauncher>();
        launcher.minPlayersPerMatch = 2;
        launcher.maxPlayersPerMatch = 2;
        launcher.closeRoomOnMatchStart = true;
        var sceneManager = launcherObject.AddComponent<GameSceneManager>();
        launcher.gameSceneManager = sceneManager;

        // Search and loading overlay
        var transitionObject = Obj("TransitionUI");
        var transition = transitionObject.AddComponent<TransitionUI>();
        var pane = Obj("TransitionPane", transitionObject.transform, false);
        Set(transition, "pane", pane);
        Set(transition, "title", Label("TransitionTitle", pane.transform, "FINDING OPPONENT").gameObject);
        Set(transition, "spinner", Label("Spinner", pane.transform, "SEARCHING...").gameObject);
        Set(transition, "loadingBar", Bar("LoadingBar", pane.transform));
        transition.tipText = Label("Tip", pane.transform);
        transition.cancelButton = Btn("Cancel", pane.transform, "CANCEL", sceneManager.CancelSearch);

        // Title UI with the Play button and the top bar
        var titleObject = Obj("TitleScreenUI");
        var title = titleObject.AddComponent<TitleScreenUI>();
        title.playButton = Btn("Play", titleObject.transform, "PLAY", title.PlayButtonPressed);
        title.connectionFeedbackLabel = Label("ConnectionFeedback", titleObject.transform);
        title.popupError = Prefabs.ErrorMessage;
        title.topBar = Obj("TopBar", titleObject.transform);
        var counter = title.topBar.AddComponent<GoldCounter>();
        Set(counter, "goldCount", Label("Gold", title.topBar.transform));
        Set(counter, "goldItem", gold);

        var overlay = TutorialOverlay();

        // Title menu and its pages
        var menuObject = Obj("TitleContentMenu");
        var menu = menuObject.AddComponent<TitleContentMenu>();
        var equipmentPage = Page("EquipmentPage", menuObject.transform);
        var homePage = Page("HomePage", menuObject.transform);
        var abilitiesPage = Page("AbilitiesPage", menuObject.transform);
        Set(menu, "startingIndex", 1);
        Set(menu, "content", new[] { equipmentPage, homePage, abilitiesPage });
        Set(menu, "buttons", new[] { Btn("EquipmentTab", menuObject.transform, "GEAR"), Btn("HomeTab", menuObject.transform, "HOME"), Btn("AbilitiesTab", menuObject.transform, "ABILITIES") });
        Set(menu, "boundLimit", 0.2f);
        Set(menu, "contentMoveSpeed", 10f);
        menu.tutorialOverlayUi = overlay;
        var male = Prefabs.Model("Blade_warrior");
        male.AddComponent<CharacterEquipmentListener>();
        var female = Prefabs.Model("Blade_warrior_female");
        female.AddComponent<CharacterEquipmentListener>();
        Set(menu, "maleCharacter", male);
        Set(menu, "femaleCharacter", female);

        EquipmentPage(equipmentPage.transform);
        HomePage(homePage.transform, overlay, gold);
        AbilitiesPage(abilitiesPage.transform);

        var nickname = Obj("Nickname").AddComponent<Nickname>();
        nickname.nicknameLabel = Label("NicknameLabel", nickname.transform);
        nickname.nicknamePrefab = Prefabs.NicknameEntry;

        var options = Obj("Options").AddComponent<Options>();
        options.musicToggle = Obj("MusicToggle", options.transform).AddComponent<Toggle>();
        options.sfxToggle = Obj("SFXToggle", options.transform).AddComponent<Toggle>();

        var debug = Obj("AddItem").AddComponent<AddItem>();
        debug.items = new[] { gold, Load<Item>("items/card_fireball"), Load<Item>("items/card_heal") };
        debug.amount = 100;
        debug.prefab = Prefabs.DeleteConfirm;
        Btn("DebugGrant", debug.transform, "+ITEMS", debug.Add);
        Btn("DeleteData", debug.transform, "DELETE DATA", debug.ClearSave);

        // The popup comes last so it sits on top
        var popupObject = Obj("Popup");
        var popup = popupObject.AddComponent<Popup>();
        popup.panel = Obj("PopupPanel", popupObject.transform, false);
        Obj("PopupClickthrough", popup.panel.transform).AddComponent<PopupClickthrough>();
        popup.content = Obj("PopupContent", popup.panel.transform).transform;
        popup.actionButton = Btn("PopupButton", popup.panel.transform);
        popup.actionLabel = Label("PopupButtonLabel", popup.actionButton.transform);
        popup.closeButton = Obj("PopupClose", popup.panel.transform);
        popup.closeButton.AddComponent<PopupClose>();
    }

    static MenuContent Page(string name, Transform parent)
    {
        var page = Obj(name, parent, false).AddComponent<MenuContent>();
        page.activeButton = Resources.Load<Sprite>("sprites/tab_active");
        page.inactiveButton = Resources.Load<Sprite>("sprites/tab_inactive");
        return page;
    }

    static TutorialOverlayUI TutorialOverlay()
    {
        var go = Obj("TutorialOverlay", null, false);
        var overlay = go.AddComponent<TutorialOverlayUI>();
        go.AddComponent<Button>().onClick.AddListener(overlay.OverlayPressed);
        overlay.inMatchPanel = Label("InMatchTutorial", go.transform, "TAP CARDS TO CAST ABILITIES. FIRST TO SLAY THE BOSS WINS!").gameObject;
        overlay.abilitiesPanel = Label("AbilitiesTutorial", go.transform, "EQUIP ABILITIES FROM YOUR LIBRARY AND UPGRADE THEM WITH CARDS.").gameObject;
        overlay.mainMenuPanel = Label("MainMenuTutorial", go.transform, "YOU CAN AFFORD A CHEST! TAP BUY TO GET ONE.").gameObject;
        return overlay;
    }

    static void EquipmentPage(Transform page)
    {
        var ui = page.gameObject.AddComponent<EquipmentUI>();
        ui.mainButtons = new[] { "SlotHair", "SlotBody", "SlotHands", "SlotPants", "SlotBoots", "SlotWeapon" }.Select(x => Btn(x, page)).ToArray();
        ui.maleButton = Btn("Male", page, "MALE", ui.SetMale);
        ui.femaleButton = Btn("Female", page, "FEMALE", ui.SetFemale);
        ui.currentEquipmentPane = Obj("CurrentEquipment", page).transform;
        ui.bg = Rect(Obj("CosmeticsBackground", page, false));
        Btn("CloseCosmetics", ui.bg.transform, "CLOSE", ui.CloseMenu);
        ui.selectEquipmentPane = Obj("Cosmetics", page, false).transform;
        ui.equipmentPrefab = Prefabs.Cosmetic;
        ui.equipmentHolderPrefab = Prefabs.CosmeticRow;
        ui.highlightColour = Color.blue;
    }

    static void HomePage(Transform page, TutorialOverlayUI overlay, Item gold)
    {
        var chests = page.gameObject.AddComponent<ChestUI>();
        chests.chestTypes = new[] { Load<ChestData>("chests/basicchest") };
        chests.chestButtons = Enumerable.Range(1, 4).Select(i => ChestSlot(i, page, overlay, gold)).ToArray();

        var opening = Obj("ChestOpening", page, false).AddComponent<ChestOpening>();
        chests.chestOpening = opening;
        opening.animator = opening.gameObject.AddComponent<Animator>();
        opening.abilityPanes = Enumerable.Range(1, 4).Select(i => Prefabs.Pane("ChestCard", opening.transform, false, false)).ToArray();
        opening.abilityNotification = opening.abilityPanes.Select(x => Label("Notification", x.transform)).ToArray();
        opening.abilityAmounts = opening.abilityPanes.Select(x => Label("Amount", x.transform)).ToArray();
        opening.cosmetics = Enumerable.Range(1, 4).Select(i => Picture("NewCosmetic", opening.transform)).ToArray();
        foreach (var cosmetic in opening.cosmetics)
        {
            Label("NewCosmeticLabel", cosmetic.transform, "NEW COSMETIC!");
        }
        Btn("Collect", opening.transform, "COLLECT", () => opening.gameObject.SetActive(false));
    }

    static ChestButton ChestSlot(int index, Transform parent, TutorialOverlayUI overlay, Item gold)
    {
        var go = Obj("ChestSlot" + index, parent);
        var slot = go.AddComponent<ChestButton>();
        slot.lockedChest = Resources.Load<Sprite>("sprites/chest_locked");
        slot.unlockedChest = Resources.Load<Sprite>("sprites/chest_unlocked");
        slot.activeButton = Resources.Load<Sprite>("sprites/button_active");
        slot.inactiveButton = Resources.Load<Sprite>("sprites/button_inactive");
        slot.bgImage = go.AddComponent<Image>();
        slot.chestImage = Picture("ChestImage", go.transform);
        slot.emptyLabel = Label("Empty", go.transform, "EMPTY").gameObject;
        slot.button = Btn("Chest" + index, go.transform, null, slot.ButtonPressed);
        slot.label = Label("ChestLabel", slot.button.transform);
        var buy = Obj("Buy", go.transform, false);
        slot.buyObjects = new[] { buy };
        slot.chestBuyLabel = Label("BuyLabel", buy.transform, "BUY CHEST");
        slot.chestCostLabel = Label("BuyCost", buy.transform);
        slot.goldImage = Picture("BuyGoldIcon", buy.transform);
        slot.chestCurrency = gold;
        slot.chestType = Load<Item>("items/basicchest");
        slot.chestCurrencyAmount = 100;
        slot.tutorialOverlayUi = overlay;
        return slot;
    }

    static void AbilitiesPage(Transform page)
    {
        var loadout = page.gameObject.AddComponent<LoadoutUI>();
        var scroll = Obj("LoadoutScroll", page).AddComponent<ScrollRect>();
        scroll.verticalNormalizedPosition = 1;
        var content = Rect(Obj("LoadoutContent", scroll.transform));
        var main = Rect(Obj("MainLoadout", content.transform), 800);
        var slots = Enumerable.Range(1, 4).Select(i => Prefabs.Pane("LoadoutSlot", main.transform, false, true)).ToArray();
        // Start shows the slots that the saved loadout fills.
        System.Array.ForEach(slots, x => x.gameObject.SetActive(false));
        var swapBar = Obj("CondensedBar", page, false);
        swapBar.AddComponent<Image>();
        var swaps = Obj("CondensedLoadout", page);
        var condensed = Enumerable.Range(1, 4).Select(i =>
        {
            var button = Btn("Swap", swaps.transform);
            var entry = button.gameObject.AddComponent<AbilityLoadoutButton>();
            entry.button = button;
            entry.icon = Picture("SwapIcon", button.transform);
            entry.manaCost = Label("SwapMana", button.transform);
            entry.abilityName = Label("SwapName", button.transform);
            return entry;
        }).ToArray();
        var library = Rect(Obj("Library", content.transform), 0);
        Set(loadout, "mainLoadout", slots);
        Set(loadout, "condensedLoadout", condensed);
        Set(loadout, "library", library.transform);
        Set(loadout, "fullPane", content);
        Set(loadout, "mainLoadoutPane", main);
        Set(loadout, "firstBreak", Rect(Obj("FirstBreak", content.transform), 10));
        Set(loadout, "secondBreak", Rect(Obj("SecondBreak", content.transform), 10));
        Set(loadout, "libraryTitle", Rect(Label("LibraryTitle", content.transform, "LIBRARY").gameObject, 50));
        Set(loadout, "lockedSection", Rect(Label("LockedSection", library.transform, "LOCKED").gameObject, 50));
        Set(loadout, "clickthrough", Btn("LoadoutClickthrough", page, null, loadout.CancelAbility, false).gameObject);
        Set(loadout, "topBar", Label("AbilitiesTopBar", page, "ABILITIES").gameObject);
        Set(loadout, "condensedLoadoutPane", swapBar);
        Set(loadout, "condensedTitle", Label("CondensedTitle", swaps.transform, "CURRENT LOADOUT"));
        Set(loadout, "condensedNormalColour", Color.white);
        Set(loadout, "condensedSelectColour", Color.blue);
        Set(loadout, "libraryStats", Label("LibraryStats", content.transform));
        Set(loadout, "libraryAbilityPrefab", Prefabs.LibraryPane);
        Set(loadout, "linebreakPrefab", Prefabs.LineBreak);
        Set(loadout, "upgradePrefab", Prefabs.UpgradePanel);
        Set(loadout, "scrollRect", scroll);
        Set(loadout, "scrollCorrectionSpeed", 3f);
    }

    public static void Game()
    {
        var sessionObject = Obj("SessionManager");
        var session = sessionObject.AddComponent<SessionManager>();
        var abilities = sessionObject.AddComponent<AbilityManager>();
        var roomManager = Obj("RoomManager").AddComponent<RoomManager>();
        roomManager.myEncounterPoints = Lane(roomManager.transform, -10f);
        roomManager.theirEncounterPoints = Lane(roomManager.transform, 10f);
        roomManager.roomLayouts = Enumerable.Range(1, 4).Select(i => Load<RoomLayout>("rooms/room" + i)).ToArray();
        session.roomManager = roomManager;

        var ui = Obj("GameUI").AddComponent<GameUI>();
        ui.floatingTextAnchor = Obj("FloatingTexts", ui.transform).transform;
        var rewards = Obj("RewardManager").AddComponent<RewardManager>();
        rewards.gold = Load<Item>("items/upgradecurrency");
        rewards.victoryChest = Load<Item>("items/basicchest");
        MusicPlayer(null, Music[1], Music[2]);
        var events = Obj("EventManager").AddComponent<EventManager>();
        events.myMessage = Label("MyMessage", Obj("MyMessagePanel", ui.transform, false).transform);
        events.theirMessage = Label("TheirMessage", Obj("TheirMessagePanel", ui.transform, false).transform);
        Obj("GameStart").AddComponent<GameStart>();

        session.myCamera = Camera("MyCamera", -10f);
        session.theirCamera = Camera("TheirCamera", 10f);

        var names = Obj("Names", ui.transform);
        names.AddComponent<Animator>();
        session.names = names.AddComponent<NamesUI>();
        Set(session.names, "myNameText", Label("MyName", names.transform));
        Set(session.names, "theirNameText", Label("TheirName", names.transform));
        session.countdown = Label("Countdown", Obj("CountdownPanel", ui.transform, false).transform);
        session.myTracker = Tracker("MyTracker", ui.transform, "MyLead");
        session.theirTracker = Tracker("TheirTracker", ui.transform, "TheirLead");
        session.myHealthbar = Prefabs.HealthBar("MyHealth", ui.transform).GetComponent<HealthUI>();
        session.theirHealthbar = Prefabs.HealthBar("TheirHealth", ui.transform).GetComponent<HealthUI>();

        var death = Obj("DeathUI", ui.transform).AddComponent<DeathUI>();
        var deathPanel = Obj("DeathPanel", death.transform);
        Label("DeathMessage", deathPanel.transform, "YOU DIED");
        Set(death, "deathPanel", deathPanel);
        Set(death, "progressRing", Picture("RespawnRing", deathPanel.transform));

        Set(abilities, "abilityBar", Obj("AbilityBar", ui.transform).transform);
        Set(abilities, "manaCountText", Label("Mana", ui.transform));
        Set(abilities, "manaBar", Bar("ManaBar", ui.transform));
        Set(abilities, "manaNodes", Obj("ManaNodes", ui.transform).transform);
        Set(abilities, "nextAbilityIcon", Picture("NextAbility", ui.transform));
        var tooltip = Obj("AbilityTooltip", ui.transform);
        tooltip.AddComponent<Animator>();
        abilities.abilityTrigger = tooltip.AddComponent<AbilityTrigger>();
        Set(abilities.abilityTrigger, "icon", Picture("TooltipIcon", tooltip.transform));
        Set(abilities.abilityTrigger, "titleLabel", Label("TooltipTitle", tooltip.transform));
        Set(abilities.abilityTrigger, "descLabel", Label("TooltipDesc", tooltip.transform));

        var gameOver = Obj("GameOver", ui.transform, false);
        session.gameOverScreen = gameOver;
        session.gameOverAnim = gameOver.AddComponent<Animator>();
        session.gameOverVictory = Label("Victory", gameOver.transform, "VICTORY!").gameObject;
        session.gameOverDefeat = Label("Defeat", gameOver.transform, "DEFEAT").gameObject;
        session.gameOverChest = Label("ChestReward", gameOver.transform, "+1 CHEST").gameObject;
        session.goldCount = Label("GoldReward", gameOver.transform);
        Btn("Leave", gameOver.transform, "LEAVE", session.LeaveGame);

        session.tutorialOverlayUi = TutorialOverlay();
    }

    /// <summary>The scene's own music: a MusicMaker with these clips, its looping source playing the given clip, if any.</summary>
    static void MusicPlayer(string sourceClip, params string[] clips)
    {
        var music = Obj("Music");
        var source = music.AddComponent<AudioSource>();
        source.clip = sourceClip == null ? null : Resources.Load<AudioClip>("music/" + sourceClip);
        source.loop = true;
        music.AddComponent<MusicMaker>().musicClips = clips.Select(x => Resources.Load<AudioClip>("music/" + x)).ToArray();
    }

    /// <summary>Four encounter points down one lane, the last for the boss, three enemy spots each.</summary>
    static EncounterPoint[] Lane(Transform parent, float x)
    {
        return Enumerable.Range(1, 4).Select(i =>
        {
            float z = i * 10f;
            var point = Obj("EncounterPoint", parent, new Vector3(x, 0.3f, z)).AddComponent<EncounterPoint>();
            point.encounterPoint = point.transform;
            point.enemyPoints = new[] { -1.5f, 0f, 1.5f }.Select(dx => Obj("EnemyPoint", point.transform, new Vector3(x + dx, 0.3f, z + 2f)).transform).ToArray();
            return point;
        }).ToArray();
    }

    static CameraFollow Camera(string name, float x)
    {
        var go = Obj(name, null, new Vector3(x, 2.3f, -8f));
        go.AddComponent<UnityEngine.Camera>();
        var follow = go.AddComponent<CameraFollow>();
        follow.offset = new Vector3(0, 2f, -8f);
        return follow;
    }

    static PlayerTracker Tracker(string name, Transform parent, string lead)
    {
        var tracker = Obj(name, parent).AddComponent<PlayerTracker>();
        var slider = Bar(name + "Progress", tracker.transform, lead);
        slider.handleRect.gameObject.AddComponent<Text>().text = "LEAD";
        Set(tracker, "slider", slider);
        Set(tracker, "nameBG", Picture(name + "Name", tracker.transform));
        Set(tracker, "progressBG", Picture(name + "Background", tracker.transform));
        return tracker;
    }
}
