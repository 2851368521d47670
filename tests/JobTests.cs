/*
 * Xunit tests that each play one job through the Play host, feeding it script commands such as
 * wait, tap, type, hold, swipe, toggle, screen and quit, then checking widgets, inventory counts,
 * saved JSON in the play's data folder and the game's singletons. Each test builds its own Play,
 * and most dispose it through using. Stepping is done only through Do and Until. Assertions read
 * shared state directly, such as SaveData.Instance, Inventory.Instance, PhotonNetwork and the
 * scene managers. Because of that, the order of steps inside a test matters, but no test relies on
 * another.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Monetisation;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job, each played from the host as a user would, from its start to its result.
/// </summary>
public class JobTests
{
    [Fact]
    public void FirstStartAsksForANicknameThatShowsOnTheTitleAndEnablesPlay()
    {
        using var play = new Play();
        // The splash shows first, and the nickname popup appears only after four seconds in total.
        // Its confirm button stays disabled until something is typed.
        play.Do("wait 1");
        Assert.True(play.Shown("SplashTitle"));
        play.Do("wait 3");
        Assert.True(play.Shown("NicknameInput"));
        Assert.False(play.Button("PopupButton").interactable);
        Assert.False(play.Button("Play").interactable);

        play.Do("type NicknameInput Ann", "tap PopupButton");

        // The typed name "Ann" comes back upper-cased as "ANN", and Play becomes tappable once a
        // name is confirmed.
        Assert.Equal("ANN", play.Text("NicknameLabel"));
        Assert.True(play.Button("Play").interactable);
        Assert.False(play.Shown("PopupPanel"));
    }

    [Fact]
    public void FreshStartWritesProgressAndTheNextStartLoadsIt()
    {
        // A new data folder starts with one basic chest (limit 4) and a four-ability loadout.
        var first = new Play().Named();
        string inventory = File.ReadAllText(Path.Combine(first.Data, "inventory.json"));
        Assert.Contains("\"basicchest\":1", inventory);
        Assert.Contains("\"itemLimits\":{\"basicchest\":4}", inventory);
        Assert.Contains("\"currentLoadout\":[\"fireball\",\"heal\",\"drain\",\"frenzy\"]", File.ReadAllText(Path.Combine(first.Data, "savedata.json")));
        first.Do("tap DebugGrant", "quit");

        // Reusing first.Data makes the second start load the files the first one wrote, rather
        // than a fresh profile.
        using var again = new Play(data: first.Data);
        again.Do("wait 4");
        Assert.False(again.Shown("PopupPanel"));
        Assert.Equal("ANN", again.Text("NicknameLabel"));
        // The 100 gold from DebugGrant survived the quit, and the starting fireball is still level
        // 1.
        Assert.Equal("100", again.Text("Gold"));
        Assert.Equal(1, Play.Count("basicchest"));
        Assert.Equal(1, SaveData.Instance.abilityLevels["fireball"]);
    }

    [Fact]
    public void PlaySearchesWaitsAndRetriesThenFallsBackToTheAI()
    {
        using var play = new Play().Named();
        play.Do("tap Play", "wait 2");
        // Searching shows the spinner with a non-empty tip while it waits for a room.
        Assert.True(play.Shown("Spinner"));
        Assert.False(string.IsNullOrEmpty(play.Text("Tip")));
        play.Until(() => PhotonNetwork.inRoom, 2);
        // With nobody else present, this client creates a room named from the nickname and so
        // becomes master client.
        Assert.Equal("Ann's Room", PhotonNetwork.room.Name);
        Assert.True(PhotonNetwork.isMasterClient);

        // When no opponent joins, the game disconnects and starts an AI race, which hides the
        // title UI.
        play.Until(() => GameSceneManager.instance.isAIGame, 20);
        Assert.False(PhotonNetwork.connected);
        play.Until(() => SessionManager.instance, 2);
        Assert.False(play.Shown("TitleScreenUI"));
    }

    [Fact]
    public void CancelStopsTheSearch()
    {
        using var play = new Play().Named();
        // Cancel is tapped three seconds into the search.
        play.Do("tap Play", "wait 3", "tap Cancel");
        Assert.False(play.Shown("TransitionPane"));
        Assert.True(play.Button("Play").interactable);
        Assert.False(PhotonNetwork.connected);

        // Twenty more seconds pass with no AI game, so cancelling also stopped the AI fallback
        // that a search would otherwise reach.
        play.Do("wait 20");
        Assert.False(GameSceneManager.instance.isAIGame);
        Assert.True(play.Shown("Play"));
    }

    [Fact]
    public void AIRaceEndsAtTheFirstBossKillWithGoldAndAChestForAWinner()
    {
        using var play = new Play().Named();
        play.Race();
        Assert.Equal("ANN", play.Text("MyName"));
        Assert.False(string.IsNullOrEmpty(play.Text("TheirName")));
        // Gold is 0 before the race and the reward is checked afterwards.
        Assert.Equal(0, Play.Count("upgradecurrency"));

        play.Finish();
        bool won = SessionManager.instance.gameOverVictory.activeSelf;
        // Each finish pays 150 gold. A win adds one chest to the starting one (1 becomes 2), while
        // a loss keeps 1.
        Assert.Equal(150, Play.Count("upgradecurrency"));
        Assert.Equal(won ? 2 : 1, Play.Count("basicchest"));
        Assert.Contains(AudioManager.instance.GetComponent<AudioSource>().played, x => x.name.StartsWith("SFX_Ability_"));

        play.Do("wait 3");
        Assert.True(play.Shown("Leave"));
        Assert.Equal("150", play.Text("GoldReward"));
        play.Do("tap Leave", "wait 1");
        Assert.True(play.Button("Play").interactable);
        // Leaving returns to the menu with the menu music playing again.
        Assert.Contains("audio Music: playing WS_MenuMusic_01;", play.Do("screen"));
        Assert.Equal(Play.Count("upgradecurrency").ToString(), play.Text("Gold"));
        // Each owned chest has one chest button reading UNLOCK, so the two counts must match.
        Assert.Equal(Play.Count("basicchest"), Object.FindObjectsOfType<ChestButton>().Count(x => x.label.text == "UNLOCK"));

        play.Race();
        // A second race neither repeats the tutorial overlay nor reuses the finished opponent,
        // whose player must be alive.
        Assert.False(play.Shown("TutorialOverlay"));
        Assert.True(SessionManager.instance.theirPlayer.GetAliveAndInPlay());
    }

    [Fact]
    public void CardsComeFromTheLoadoutAndCastWhatTheManaAllows()
    {
        using var play = new Play().Named();
        play.Race();
        var player = SessionManager.instance.myPlayer;
        var cards = Object.FindObjectsOfType<AbilityUI>();
        // Three cards are dealt from the four-ability loadout, and each card is one of those
        // abilities.
        Assert.Equal(3, cards.Length);
        Assert.All(cards, x => Assert.Contains(x.activeAbility.internalname, SaveData.Instance.currentLoadout));

        // The test waits for at least 4 mana before tapping the second card.
        play.Until(() => player.GetMana() >= 4, 5);
        var card = Host.Find("Card(Clone)", 1).GetComponent<AbilityUI>();
        var cast = card.activeAbility;
        int mana = player.GetMana();
        play.Do("tap Card(Clone) 1");
        // Casting subtracts exactly the ability's cost and plays its sound. For example, 5 mana
        // and cost 3 leave 2.
        Assert.Equal(mana - cast.cost, player.GetMana());
        Assert.Contains(AudioManager.instance.GetComponent<AudioSource>().played, x => x.name == cast.soundName);
        Assert.False(card.button.interactable);
        Assert.True(card.cooldownOverlay.gameObject.activeSelf);
        // The card is disabled and covered during its cooldown. The overlay is gone after 2.1
        // seconds.
        play.Do("wait 2.1");
        Assert.False(card.cooldownOverlay.gameObject.activeSelf);

        // Holding a card for 0.6 seconds shows the tooltip, and releasing hides it again.
        Assert.Contains("AbilityTooltip (shown)", play.Do("hold Card(Clone) 0.6"));
        Assert.DoesNotContain("AbilityTooltip (shown)", play.Do("screen"));

        // With mana drained to zero, every card is disabled and greyed out.
        player.ChangeMana(-player.GetMana());
        play.Do("wait 0.1");
        Assert.All(Object.FindObjectsOfType<AbilityUI>(), x => Assert.False(x.button.interactable));
        Assert.All(Object.FindObjectsOfType<AbilityUI>(), x => Assert.Equal(Color.grey, x.icon.color));
    }

    [Fact]
    public void EachTargetKindReachesItsSideOfTheRace()
    {
        using var play = new Play().Named();
        play.Race();
        var me = SessionManager.instance.myPlayer;
        var them = SessionManager.instance.theirPlayer;
        // The test waits until both sides have a current target, because the enemy kinds resolve
        // through that target.
        play.Until(() => me.GetCombatModule().GetCurrentTarget() != null && them.GetCombatModule().GetCurrentTarget() != null, 20);
        var ability = Play.Ability("fireball");

        Assert.Equal(new Character[] { me }, ability.GetTargets(AbilityTarget.ME, me));
        Assert.Equal(new Character[] { them }, ability.GetTargets(AbilityTarget.THEM, me));
        // Room targets are whatever TargetsInRoom gives for that side. ME and THEM are the two
        // racers themselves.
        Assert.Equal(me.TargetsInRoom(), ability.GetTargets(AbilityTarget.MY_ROOM, me));
        Assert.Equal(them.TargetsInRoom(), ability.GetTargets(AbilityTarget.THEIR_ROOM, me));
        var mine = ability.GetTargets(AbilityTarget.MY_ENEMY, me).Single();
        var theirs = ability.GetTargets(AbilityTarget.THEIR_ENEMY, me).Single();
        Assert.Contains(mine, me.TargetsInRoom());
        Assert.Contains(theirs, them.TargetsInRoom());
        // My side sits at negative x and theirs at positive x, which shows that each enemy came
        // from its own lane.
        Assert.True(mine.GetHealth().transform.position.x < 0 && theirs.GetHealth().transform.position.x > 0);

        me.ChangeMana(10);
        play.Do("wait 0.1");
        var target = me.GetCombatModule().GetCurrentTarget().GetHealth();
        float health = target.currentHealth;
        me.TriggerAbility(ability);
        // Fireball at level 1 deals 20 damage, floored at 0. For example, 15 health becomes 0, and
        // 30 becomes 10.
        Assert.Equal(Mathf.Max(0, health - 20), target.currentHealth);
    }

    [Fact]
    public void AutoCombatKillsEnemiesWhileTheTrackersFollowTheRace()
    {
        using var play = new Play().Named();
        play.Race();
        var me = SessionManager.instance.myPlayer;
        play.Until(() => me.GetCombatModule().GetCurrentTarget() != null, 10);
        var target = me.GetCombatModule().GetCurrentTarget();
        play.Until(() => target.IsDead(), 10);
        Assert.Equal(0, target.GetHealth().currentHealth);
        // Auto attacks show as -10 floating numbers.
        Assert.Contains("FloatingNumber: -10", play.Do("screen"));
        // The health bar follows current health divided by max health, within 0.1.
        Assert.InRange(play.Find("MyHealthBar").GetComponent<Slider>().value - me.GetHealth().currentHealth / me.GetHealth().maxHealth, -0.1f, 0.1f);

        // Stopping my racer lets the opponent pass by more than one unit of z, which flips the
        // lead marker and the tracker sliders.
        me.Stop();
        var them = SessionManager.instance.theirPlayer;
        play.Until(() => them.transform.position.z > me.transform.position.z + 1, 20);
        play.Do("wait 0.1");
        Assert.True(play.Shown("TheirLead"));
        Assert.False(play.Shown("MyLead"));
        Assert.True(play.Find("TheirTrackerProgress").GetComponent<Slider>().value > play.Find("MyTrackerProgress").GetComponent<Slider>().value);
    }

    [Fact]
    public void LoadoutSwapPutsAnOwnedAbilityInTheChosenSlotAndSavesIt()
    {
        using var play = new Play().Named();
        Inventory.Instance.TryAddItems(Play.Item("card_mend"), 100);
        // A saved loadout shorter than the slots leaves the last slot out.
        SaveData.Instance.currentLoadout = new[] { "fireball", "heal", "drain" };
        play.Do("tap DebugGrant", "tap AbilitiesTab", "tap TutorialOverlay");
        // DebugGrant plus the 100 mend cards give 6 of 8 abilities.
        Assert.Equal("6/8 ABILITIES COLLECTED", play.Text("LibraryStats"));
        Assert.True(play.Shown("LoadoutSlot") && play.Find("LoadoutSlot", 4) == null);
        var library = play.Find("Library").transform;
        var order = Enumerable.Range(0, library.childCount).Select(i => library.GetChild(i).GetComponent<AbilityPane>()).Where(x => x).Select(x => x.state).ToList();
        // OrderBy is stable, so this equality holds only if every DISABLED pane already comes
        // after all the others.
        Assert.Equal(order.OrderBy(x => x == AbilityPane.PaneState.DISABLED).ToList(), order);

        var equip = play.Button("Equip");
        Assert.Equal("mend", equip.transform.parent.GetComponent<AbilityPane>().ability.internalname);
        play.Do("tap Equip", "tap Swap 2");

        // Equipping mend through the swap replaced heal and left the other two slots in place. The
        // new loadout is written to savedata.json straight away.
        Assert.Equal(new[] { "fireball", "mend", "drain" }, SaveData.Instance.currentLoadout);
        Assert.Contains("\"currentLoadout\":[\"fireball\",\"mend\",\"drain\"]", File.ReadAllText(Path.Combine(play.Data, "savedata.json")));
        Assert.Equal("Mend Foes", play.Text("SwapName", 2));
        Assert.Equal("EQUIPPED", play.Text("EquipLabel"));

        play.Do("tap Upgrade 2");
        Assert.Equal("Mend Foes", play.Text("UpgradeTitle"));
    }

    [Fact]
    public void UpgradeSpendsCardsAndGoldAndRaisesTheLevel()
    {
        using var play = new Play().Named();
        play.Do("tap DebugGrant", "tap AbilitiesTab", "tap TutorialOverlay", "tap Upgrade");
        Assert.Equal("Fireball", play.Text("UpgradeTitle"));
        Assert.Contains("25", play.Text("UpgradeDesc"));
        Assert.Equal("50", play.Text("UpgradeGold"));

        // Confirming the upgrade takes 50 of the 100 gold and 2 of the 100 fireball cards, and it
        // raises fireball to level 2.
        play.Do("tap PopupButton");

        Assert.Equal(2, SaveData.Instance.abilityLevels["fireball"]);
        Assert.Equal(50, Play.Count("upgradecurrency"));
        Assert.Equal(98, Play.Count("card_fireball"));
        Assert.Contains("\"fireball\":2", File.ReadAllText(Path.Combine(play.Data, "savedata.json")));
        Assert.False(play.Shown("PopupPanel"));

        // An ability with no saved level yet goes to level 1.
        var desperation = Play.Ability("desperation");
        // A single card is enough here: the upgrade uses it up and sets level 1.
        Inventory.Instance.TryAddItem(desperation.chestItem);
        desperation.Upgrade();
        Assert.Equal((1, 0), (SaveData.Instance.abilityLevels["desperation"], Play.Count("card_desperation")));
    }

    [Fact]
    public void ChestIsBoughtUnlockedAndOpenedIntoTheInventory()
    {
        using var play = new Play().Named();
        // Buying the second chest uses all 100 granted gold, so chests go from 1 to 2 and gold
        // goes to 0.
        play.Do("tap DebugGrant", "tap TutorialOverlay", "tap Chest2");
        Assert.Equal(2, Play.Count("basicchest"));
        Assert.Equal(0, Play.Count("upgradecurrency"));

        play.Do("tap Chest1");
        Assert.EndsWith("secs", play.Text("ChestLabel"));
        // The sleep is real time, apart from the game time that wait advances. The chest label
        // reads OPEN only after both have passed.
        Thread.Sleep(2100);
        play.Do("wait 0.1");
        Assert.Equal("OPEN", play.Text("ChestLabel"));
        var before = AllItems.Instance.items.ToDictionary(x => x, x => Inventory.Instance.GetItemCount(x));
        var owned = SaveData.Instance.abilityLevels.Keys.ToList();

        // Opening uses up the chest (2 becomes 1), clears the unlocking list and raises at least
        // one item count.
        play.Do("tap Chest1");

        Assert.True(play.Shown("ChestOpening"));
        Assert.Equal(1, Play.Count("basicchest"));
        // The buy slot moved back to slot 2: slot 3 is empty again, with no buy labels.
        Assert.Null(play.Find("BuyLabel", 2));
        Assert.Empty(Inventory.Instance.GetUnlockingChests());
        Assert.Contains(AllItems.Instance.items, x => Inventory.Instance.GetItemCount(x) > before[x]);
        var opening = Object.FindObjectOfType<ChestOpening>();
        for (int i = 0; i < opening.abilityPanes.Length && opening.abilityPanes[i].gameObject.activeSelf; i++)
        {
            var ability = opening.abilityPanes[i].ability;
            // NEW! marks exactly the abilities that had no saved level before opening. Opening
            // then gives every shown ability a level.
            Assert.Equal(!owned.Contains(ability.internalname), opening.abilityNotification[i].text == "NEW!");
            Assert.True(SaveData.Instance.abilityLevels.ContainsKey(ability.internalname));
        }
    }

    [Fact]
    public void CosmeticsShowLockedOnesAndSaveTheChoiceAndGender()
    {
        using var play = new Play().Named();
        Inventory.Instance.TryAddItem(Play.Item("body1"));
        play.Do("tap EquipmentTab", "tap SlotBody");
        // Adding body1 unlocks the second body cosmetic. The third stays disabled and shows its
        // lock icon.
        Assert.True(play.Button("Cosmetic(Clone)", 2).interactable);
        Assert.False(play.Button("Cosmetic(Clone)", 3).interactable);
        Assert.True(play.Find("Cosmetic(Clone)", 3).GetComponent<EquipmentIcon>().lockIcon.activeSelf);

        play.Do("tap Cosmetic(Clone) 2", "tap Female");

        // The chosen body index and gender are kept in PlayerPrefs. The female model replaces the
        // default one, which is then hidden.
        Assert.Equal(1, PlayerPrefs.GetInt("DD_Slot_Body"));
        Assert.Equal((int)EquipmentManager.Gender.FEMALE, PlayerPrefs.GetInt("DD_Slot_Gender"));
        Assert.Contains("Blade_warrior_female wears: Hair0, Body1,", play.Do("screen"));
        Assert.False(play.Shown("Blade_warrior"));
    }

    [Fact]
    public void OptionsStopTheMusicAndMuteTheEffects()
    {
        using var play = new Play().Named();
        var music = MusicMaker.instance.source;
        var sfx = AudioManager.instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);

        // Both toggles are turned off here. Music stops, the music preference becomes 0, and
        // changing tabs then plays no effect sound.
        play.Do("toggle MusicToggle", "toggle SFXToggle");
        Assert.False(music.isPlaying);
        Assert.Equal(0, PlayerPrefs.GetInt(Options.PREFS_MUSIC, 1));
        int heard = sfx.played.Count;
        play.Do("tap AbilitiesTab");
        Assert.Equal(heard, sfx.played.Count);

        play.Do("toggle MusicToggle", "toggle SFXToggle", "tap HomeTab");
        Assert.True(music.isPlaying);
        // After both toggles are turned back on, the home tab tap plays exactly one sound.
        Assert.Equal(heard + 1, sfx.played.Count);
    }

    [Fact]
    public void DataResetClearsProgressAndAsksForANameAgain()
    {
        using var play = new Play().Named();
        play.Do("tap DebugGrant");
        Assert.Equal(100, Play.Count("upgradecurrency"));
        Assert.Equal(100, Play.Count("card_heal"));

        // Confirming the delete wipes gold and cards and restores the single starting chest. It
        // also clears the tutorial flag and the nickname, so the name popup returns.
        play.Do("tap DeleteData", "tap PopupButton");

        Assert.Equal(0, Play.Count("upgradecurrency"));
        Assert.Equal(1, Play.Count("basicchest"));
        Assert.False(SaveData.Instance.seenTutorialMainMenu);
        Assert.Equal("", PlayerPrefs.GetString("user_nickname"));
        Assert.True(play.Shown("NicknameInput"));
        Assert.DoesNotContain("upgradecurrency", File.ReadAllText(Path.Combine(play.Data, "inventory.json")));
    }

    [Fact]
    public void TitleMenuSwipesBetweenPagesAndShowsEachTutorialOnce()
    {
        using var play = new Play().Named();
        Assert.True(play.Shown("HomePage"));
        // A 200-unit swipe in either direction changes page, while a 40-unit swipe leaves the home
        // page in place.
        play.Do("swipe -200");
        Assert.True(play.Shown("AbilitiesPage"));
        Assert.True(play.Shown("AbilitiesTutorial"));
        play.Do("tap TutorialOverlay", "swipe 200");
        Assert.True(play.Shown("HomePage"));
        play.Do("swipe 40");
        Assert.True(play.Shown("HomePage"));
        // The abilities tutorial was dismissed once, so it does not show again on the next visit.
        play.Do("tap AbilitiesTab");
        Assert.False(play.Shown("TutorialOverlay"));

        play.Do("tap HomeTab", "tap DebugGrant");
        Assert.True(play.Shown("MainMenuTutorial"));
        // The main-menu tutorial appears on the first DebugGrant tap and does not appear on the
        // second.
        play.Do("tap TutorialOverlay", "tap DebugGrant");
        Assert.False(play.Shown("TutorialOverlay"));
    }

    [Fact]
    public void NetworkedCharacterTakesItsCallsThroughRPCsOnThisClient()
    {
        using var play = new Play().Named();
        play.Do("tap Play");
        play.Until(() => PhotonNetwork.inRoom, 5);
        // The test spawns a networked enemy inside the room.
        var networked = PhotonNetwork.Instantiate("prefabs/NetworkedEnemy", Vector3.zero, Quaternion.identity, 0);
        var messenger = networked.GetComponent<CharacterMessenger>();
        // The messenger wraps the actual Enemy, and calls made on it reach that Enemy through
        // RPCs.
        var enemy = (Enemy)messenger.GetActual();
        play.Do("wait 0.1");

        // Looking up the messenger's UID returns the messenger itself as the Character.
        Assert.Same(messenger, PhotonView.Find(messenger.GetUID()).GetComponent<Character>());
        float health = enemy.GetHealth().currentHealth;
        messenger.ChangeHealth(-5, false, "");
        Assert.Equal(health - 5, enemy.GetHealth().currentHealth);
        messenger.AddMod(Combat.CombatModType.DAMAGE, 2, 5, "Rage", "rage");
        Assert.True(enemy.GetCombatModule().HasMod("Rage"));
        // Damage equal to the enemy's full health kills it.
        messenger.ChangeHealth(-health, false, "");
        Assert.True(enemy.isDead);
    }
}
