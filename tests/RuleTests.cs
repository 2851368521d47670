/*
 * Drives the game's own inventory, chest, save data, mana, ability, respawn, countdown, stream,
 * popup and connection code through a Play host, and asserts the limits and error paths each
 * keeps. Each test builds a fresh Play on its own data folder and disposes it at the end; the
 * assembly runs tests one at a time, since they share singletons such as Inventory.Instance and
 * SaveData.Instance. Small helpers build chest entries and grant slots. One reads back what an
 * object writes to a PhotonStream, and one sets a character's health to an exact value by applying
 * the difference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Monetisation;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules and error paths the jobs rest on, each driven through the game's own classes as the
/// host joins them.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Name prefixes of cosmetic items; a rolled item not in a chest's list counts as a cosmetic
    /// when its name starts with one of these.
    /// </summary>
    static readonly string[] CosmeticSlots = { "body", "hands", "pants", "boots", "weapon" };

    /// <summary>
    /// One grant slot for the list form of TryAddItems.
    /// </summary>
    static SlotInfo Slot(Item item, int amount)
    {
        return new SlotInfo { item = item, amount = amount };
    }

    /// <summary>
    /// Every entry built here weighs 10 and has min equal to max, so each slot of this item gives
    /// exactly perSlot; the cap is passed through as maxAllowedInInventory.
    /// </summary>
    static ItemChanceData Chance(Item item, int perSlot, int maxSlots, int maxAmount, int cap = 0)
    {
        return new ItemChanceData
        {
            item = item, weighting = 10, numberPerSlot = new RangedInt { min = perSlot, max = perSlot },
            maxNumberOfSlots = maxSlots, maxAmountOfItems = maxAmount, maxAllowedInInventory = cap
        };
    }

    // What one object writes to a PhotonStream, read back as the values sent.
    static object[] Written(Action<PhotonStream, PhotonMessageInfo> update)
    {
        // Opened for writing with no values; the update callback pushes what it sends.
        var stream = new PhotonStream(true, null);
        update(stream, new PhotonMessageInfo());
        // Switched to reading, so the loop drains every written value in the order ReceiveNext
        // returns them.
        stream.isWriting = false;
        var values = new List<object>();
        while (stream.Count > 0)
        {
            values.Add(stream.ReceiveNext());
        }
        return values.ToArray();
    }

    static float Health(Character character)
    {
        return character.GetHealth().currentHealth;
    }

    static void SetHealth(Character character, float health)
    {
        // Applies only the difference: SetHealth(c, 50) on a character at 80 calls
        // ChangeHealth(-30, true).
        character.ChangeHealth(health - Health(character), true);
    }

    [Fact]
    public void ChestRollsKeepToSlotItemAndInventoryLimits()
    {
        using var play = new Play().Named();
        var inventory = Inventory.Instance;
        var data = Resources.Load<ChestData>("chests/basicchest");
        var chest = new Chest(data);
        var listed = data.itemChanceDataList.Select(x => x.item).ToList();

        // The inventory starts with one chest item; with it removed, StartUnlock adds no unlock,
        // so an unlock needs the chest item held.
        inventory.RemoveItems(data.chestItem, 1);
        chest.StartUnlock();
        Assert.Empty(inventory.GetUnlockingChests());
        inventory.TryAddItem(data.chestItem);
        chest.StartUnlock();
        // Still counting down: nothing opens and the chest stays.
        Assert.Null(chest.Open());
        Assert.Equal((1, 1), (inventory.GetUnlockingChests().Count, inventory.GetItemCount(data.chestItem)));

        // Every weight wins its share, a last entry of weight 1 too, and a rolled cosmetic's weight
        // leaves the roll, so every slot still fills.
        var gold = Play.Item("upgradecurrency");
        var heal = Play.Item("card_heal");
        var rare = Chance(heal, 1, 99, 999);
        rare.weighting = 1;
        var weighted = new Chest(new[] { Chance(Play.Item("cosmetic"), 1, 9, 99), Chance(gold, 1, 99, 999), rare }, new RangedInt { min = 4, max = 4 });
        int rareRolled = 0;
        for (int i = 0; i < 50; i++)
        {
            // An unlock time a second in the past makes the chest openable at once; each Open uses
            // it up, so one is added per pass.
            inventory.AddChestUnlock(weighted.data, DateTime.Now.AddSeconds(-1));
            var slots = weighted.Open();
            Assert.Equal(4, slots.Count);
            rareRolled += slots.Count(x => x.item == heal);
        }
        Assert.True(rareRolled > 0);

        // Reseeded, with the inventory rebuilt from the starting defaults, so the 300 opens run on
        // a fixed random sequence from a known state.
        UnityEngine.Random.InitState(11);
        Inventory.InitializeFromDefault(GameManager.instance.startingInventory);
        // Reinitializing replaces Inventory.Instance, so the local must be read again.
        inventory = Inventory.Instance;
        var slotCounts = new HashSet<int>();
        int cosmeticsRolled = 0;
        for (int i = 0; i < 300; i++)
        {
            inventory.AddChestUnlock(data, DateTime.Now.AddSeconds(-1));
            var slots = chest.Open();
            // Opening takes the chest item and its unlock entry; both come back at the end of the
            // pass.
            Assert.Equal((0, 0), (inventory.GetItemCount(data.chestItem), inventory.GetUnlockingChests().Count));
            Assert.InRange(slots.Count, data.numberOfSlots.min, data.numberOfSlots.max);
            slotCounts.Add(slots.Count);
            // The listed "cosmetic" entry never appears itself. It turns into at most one unlisted
            // cosmetic item per chest, with amount 1, that was not owned when rolled.
            Assert.DoesNotContain(slots, x => x.item.name == "cosmetic");
            var cosmetics = slots.Where(x => !listed.Contains(x.item)).ToList();
            Assert.True(cosmetics.Count <= 1);
            Assert.All(cosmetics, x => Assert.Equal((true, 0, 1), (CosmeticSlots.Any(x.item.name.StartsWith), inventory.GetItemCount(x.item), x.amount)));
            cosmeticsRolled += cosmetics.Count;
            foreach (var entry in data.itemChanceDataList.Where(x => x.item.name != "cosmetic"))
            {
                // Per listed entry: at most maxNumberOfSlots slots, and each amount within
                // numberPerSlot.
                var amounts = slots.Where(x => x.item == entry.item).Select(x => x.amount).ToList();
                Assert.True(amounts.Count <= entry.maxNumberOfSlots);
                Assert.All(amounts, x => Assert.InRange(x, entry.numberPerSlot.min, entry.numberPerSlot.max));
                // No further slot once the entry's total has reached maxAmountOfItems.
                Assert.True(amounts.Count == 0 || amounts.Take(amounts.Count - 1).Sum() < entry.maxAmountOfItems);
            }
            // Granted as the opening screen does, so rolled cosmetics are no longer locked.
            Assert.True(inventory.TryAddItems(slots));
            // Puts back the chest item the open took, ready for the next pass.
            inventory.TryAddItem(data.chestItem);
        }
        // Across 300 opens every slot count in the basic chest's range turns up: 2, 3 and 4.
        Assert.Equal(new HashSet<int> { 2, 3, 4 }, slotCounts);
        // Each rolled cosmetic was unowned and then granted, so none repeats; equal counts mean
        // every cosmetic item came up exactly once, and none is left locked.
        Assert.Equal(AllItems.Instance.items.Count(x => CosmeticSlots.Any(x.name.StartsWith)), cosmeticsRolled);
        Assert.Null(EquipmentManager.instance.GetRandomLockedCosmetic());

        // A chest whose entries bind: gold by its total, fireball cards by the inventory cap (10)
        // with what earlier slots gave counted.
        var fireball = Play.Item("card_fireball");
        var custom = new Chest(new[] { Chance(gold, 5, 9, 5), Chance(fireball, 5, 9, 99, 10), Chance(heal, 1, 9, 99) }, new RangedInt { min = 4, max = 4 });
        // Removing more than is held leaves zero, so exactly 2 fireballs are held. Slots opened
        // below are not granted, so every pass starts from these 2.
        inventory.RemoveItems(fireball, 1000);
        inventory.TryAddItems(fireball, 2);
        int capped = 0;
        for (int i = 0; i < 100; i++)
        {
            inventory.AddChestUnlock(custom.data, DateTime.Now.AddSeconds(-1));
            var slots = custom.Open();
            var cards = slots.Where(x => x.item == fireball).ToList();
            Assert.Equal(4, slots.Count);
            Assert.True(slots.Count(x => x.item == gold) <= 1);
            // With 2 held and a cap of 10, a first fireball slot gives 5 (7 held) and a second
            // only 3 to reach 10, and no third follows. Gold's total of 5 is reached by its first
            // slot of 5, so at most one gold slot.
            Assert.Equal(new[] { 5, 3 }.Take(cards.Count), cards.Select(x => x.amount));
            // cards.Count / 2 is 1 only when both fireball slots came up, the case where the cap
            // cut the second to 3.
            capped += cards.Count / 2;
        }
        Assert.True(capped > 0);
        // With no fresh unlock added, Open returns null.
        Assert.Null(custom.Open());
        // At its cap an entry gives nothing.
        inventory.TryAddItems(fireball, 8);
        inventory.AddChestUnlock(custom.data, DateTime.Now.AddSeconds(-1));
        Assert.DoesNotContain(custom.Open(), x => x.item == fireball);
    }

    [Fact]
    public void InventoryLimitsAreAllOrNothingAndSurviveSaveAndLoad()
    {
        using var play = new Play().Named();
        var inventory = Inventory.Instance;
        var chest = Play.Item("basicchest");
        var gold = Play.Item("upgradecurrency");
        var fireball = Play.Item("card_fireball");
        var data = Resources.Load<ChestData>("chests/basicchest");

        // The chest item holds at most 4: one owned at start plus 3 more. Asking for 4 more would
        // exceed that, so nothing is added.
        Assert.False(inventory.TryAddItems(chest, 4));
        Assert.Equal(1, inventory.GetItemCount(chest));
        Assert.True(inventory.TryAddItems(chest, 3));
        Assert.False(inventory.TryAddItem(chest));
        // A list grant is all or nothing: the chest slot would overflow, so the 50 gold is refused
        // as well.
        Assert.False(inventory.TryAddItems(new List<SlotInfo> { Slot(gold, 50), Slot(chest, 1) }));
        Assert.Equal(0, inventory.GetItemCount(gold));
        inventory.RemoveItems(chest, 2);
        // With 2 chests held, slots of 1 and 2 each fit alone but together make 5, so the whole
        // list fails; 1 and 1 reach exactly 4.
        Assert.False(inventory.TryAddItems(new List<SlotInfo> { Slot(gold, 50), Slot(chest, 1), Slot(chest, 2) }));
        Assert.Equal(0, inventory.GetItemCount(gold));
        Assert.True(inventory.TryAddItems(new List<SlotInfo> { Slot(gold, 50), Slot(chest, 1), Slot(chest, 1) }));
        Assert.Equal((50, 4), (inventory.GetItemCount(gold), inventory.GetItemCount(chest)));
        // Removing 80 from 50 leaves zero, not a negative count.
        inventory.RemoveItems(gold, 80);
        Assert.Equal(0, inventory.GetItemCount(gold));

        var later = DateTime.Now.AddHours(1);
        var earlier = DateTime.Now.AddSeconds(-1);
        // An unlock an hour ahead is not yet open. One a second back is, and HasUnlockedChest
        // finds it although the later one was added first.
        inventory.AddChestUnlock(data, later);
        Assert.False(inventory.HasUnlockedChest(data));
        inventory.AddChestUnlock(data, earlier);
        Assert.True(inventory.HasUnlockedChest(data));

        // This limit must survive the save: after loading, a sixth fireball is refused.
        inventory.SetItemLimit(fireball, 5);
        Assert.True(inventory.TryAddItems(fireball, 5));
        bool saved = false;
        // SaveToJSON must raise OnSave, and the stored version must then count as current.
        inventory.OnSave += () => saved = true;
        inventory.SaveToJSON();
        Assert.True(saved && Inventory.IsCurrentVersion());
        Inventory.LoadFromJSON();
        var loaded = Inventory.Instance;
        Assert.Equal((4, 5), (loaded.GetItemCount(chest), loaded.GetItemCount(fireball)));
        Assert.False(loaded.TryAddItem(fireball) || loaded.TryAddItem(chest));
        Assert.True(loaded.TryAddItems(gold, 1000));
        // Unlocks load back in the order added, not sorted by time, each pointing at the same
        // ChestData asset.
        Assert.Equal(new[] { later, earlier }, loaded.GetUnlockingChests().Select(x => x.UnlockTime));
        Assert.All(loaded.GetUnlockingChests(), x => Assert.Same(data, x.chestType));
        // Removal takes the earlier, unlocked entry and one chest item: 4 becomes 3, and only the
        // later unlock remains.
        loaded.RemoveUnlockedChest(data);
        Assert.Equal((false, 3, 1), (loaded.HasUnlockedChest(data), loaded.GetItemCount(chest), loaded.GetUnlockingChests().Count));

        // Changed levels, loadout and flags round-trip through JSON; the two tutorial flags left
        // unset load as false.
        var save = SaveData.Instance;
        save.abilityLevels["lightning"] = 4;
        save.currentLoadout = new[] { "mend", "lightning", "heal", "drain" };
        save.seenTutorialAbilities = true;
        save.SaveToJSON();
        Assert.True(SaveData.IsCurrentVersion());
        SaveData.LoadFromJSON();
        Assert.Equal(save.abilityLevels, SaveData.Instance.abilityLevels);
        Assert.Equal(save.currentLoadout, SaveData.Instance.currentLoadout);
        Assert.Equal((false, false, true), (SaveData.Instance.seenTutorialMainMenu, SaveData.Instance.seenTutorialInMatch, SaveData.Instance.seenTutorialAbilities));

        // Initialize must copy the starting asset: edits to the live SaveData leave the asset's
        // fireball level 1, first loadout slot and tutorial flag untouched, and a second
        // Initialize restores them.
        var starting = GameManager.instance.startingSaveData;
        SaveData.Initialize(starting);
        SaveData.Instance.abilityLevels["fireball"] = 5;
        SaveData.Instance.currentLoadout[0] = "mend";
        SaveData.Instance.seenTutorialInMatch = true;
        Assert.Equal((1, "fireball", false), (starting.startingLevels.First(x => x.internalname == "fireball").level, starting.currentLoadout[0], starting.seenTutorialInMatch));
        SaveData.Initialize(starting);
        Assert.Equal((1, "fireball"), (SaveData.Instance.abilityLevels["fireball"], SaveData.Instance.currentLoadout[0]));

        // A stored version that differs from the current one makes IsCurrentVersion false for
        // both.
        PlayerPrefs.SetInt("inventory_version", 0);
        PlayerPrefs.SetInt("savedata_version", 2);
        Assert.False(Inventory.IsCurrentVersion() || SaveData.IsCurrentVersion());
    }

    [Fact]
    public void ManaIsSpentWholeRegeneratesToThePoolAndGatesAbilities()
    {
        using var play = new Play().Named();
        var stats = GameManager.instance.balancing.playerStats;
        var fireball = Play.Ability("fireball");
        play.Do("tap Play");
        // While the tutorial is up the player already holds the starting mana but cannot cast,
        // since play has not begun.
        play.Until(() => SessionManager.instance && play.Shown("TutorialOverlay"), 40);
        var me = SessionManager.instance.myPlayer;
        Assert.Equal((stats.startingMana, false), (me.GetMana(), me.CanTriggerAbility(fireball)));
        play.Do("tap TutorialOverlay");
        play.Until(() => me.GetAliveAndInPlay(), 10);
        // Turns the slider's 0 to 1 value into mana units, so fractional regeneration can be
        // measured.
        float Progress() => me.manaProgress.value * stats.maximumManaPool;

        int mana = me.GetMana();
        float before = Progress();
        Assert.True(me.CanTriggerAbility(fireball));
        // Asking for more than is held fails and spends nothing: a frame later, progress has grown
        // only by regeneration, at most 0.03.
        Assert.False(me.SpendMana(mana + 1));
        Host.Frame();
        Assert.InRange(Progress() - before, 0, 0.03f);
        // Spending the whole amount leaves 0, and the fireball can no longer be cast.
        Assert.True(me.SpendMana(mana));
        Host.Frame();
        Assert.Equal((0, false), (me.GetMana(), me.CanTriggerAbility(fireball)));

        float start = Progress();
        Host.Wait(1.5f);
        // Over 1.5 s progress grows by 1.5 times manaRechargeRate, within 0.03 for frame steps.
        Assert.InRange(Progress() - start, 1.5f * stats.manaRechargeRate - 0.03f, 1.5f * stats.manaRechargeRate + 0.03f);
        // Pool divided by rate seconds fills it from any point. After that, regeneration stops at
        // the pool: a second later progress is unchanged, at most 0.05 above the maximum.
        Host.Wait(stats.maximumManaPool / stats.manaRechargeRate);
        Assert.Equal(stats.maximumManaPool, me.GetMana());
        float full = Progress();
        Host.Wait(1);
        Assert.Equal(full, Progress());
        Assert.InRange(full, stats.maximumManaPool, stats.maximumManaPool + 0.05f);

        // A stopped player cannot cast, even with a full pool.
        me.Stop();
        Assert.False(me.CanTriggerAbility(fireball));
    }

    [Fact]
    public void EffectsSplitScaleDrainAndModAsTheirAssetsSay()
    {
        // Seed 3 rolls a room of three enemies.
        using var play = new Play(seed: 3).Named();
        play.Race();
        SessionManager.instance.GetComponent<AIController>().enabled = false;
        SaveData.Instance.abilityLevels["desperation"] = 1;
        SaveData.Instance.abilityLevels["mend"] = 2;
        var me = SessionManager.instance.myPlayer;
        var them = SessionManager.instance.theirPlayer;

        // Drain on THEM heals ME by what it could take; with nobody to heal it does nothing.
        var drain = Play.Ability("drain");
        var noHealers = UnityEngine.Object.Instantiate(drain);
        var effect = UnityEngine.Object.Instantiate(drain.effects[0]);
        // Works on copies made by Instantiate, so the loaded drain asset keeps its own targets.
        // Reflection sets the private receiver list to empty.
        typeof(DrainAbility).GetField("thoseToReceiveHealth", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(effect, new AbilityTarget[0]);
        noHealers.effects = new[] { effect };
        SetHealth(me, 50);
        SetHealth(them, 100);
        noHealers.Trigger(me);
        Assert.Equal((50f, 100f), (Health(me), Health(them)));
        // Drain takes 15: me 50 to 65, them 100 to 85.
        drain.Trigger(me);
        Assert.Equal((65f, 85f), (Health(me), Health(them)));
        // With them at 10, drain takes only the 10 there is and gives me 10: 65 to 75.
        SetHealth(them, 10);
        drain.Trigger(me);
        Assert.Equal((75f, 0f), (Health(me), Health(them)));
        Assert.True(them.IsDead());

        // A room of three, all healthy enough that no hit is clamped.
        play.Until(() => me.TargetsInRoom().Count == 3 && me.TargetsInRoom().All(x => !x.IsDead()) && me.GetCombatModule().GetCurrentTarget() != null, 60);
        var room = me.TargetsInRoom().ToList();
        room.ForEach(x => x.ChangeHealth(100));
        var before = room.Select(Health).ToList();
        var lightning = Play.Ability("lightning");
        lightning.Trigger(me);
        // Lightning's 40 is split over three living targets: 40 / 3 is integer division, so each
        // loses 13.
        Assert.Equal(before.Select(x => x - 40 / 3), room.Select(Health));
        // With one dead, the two living ones each lose 40 / 2 = 20, and the dead one stays at 0.
        room[0].ChangeHealth(-1000);
        before = room.Select(Health).ToList();
        lightning.Trigger(me);
        Assert.Equal(new[] { 0f, before[1] - 20, before[2] - 20 }, room.Select(Health));
        // Mend cast by them reaches their rival's room, mine: the dead enemy still counts.
        before = room.Select(Health).ToList();
        Play.Ability("mend").Trigger(them);
        // 40 / 3 = 13 heals each living enemy; the dead one is counted in the split but stays at
        // 0.
        Assert.Equal(new[] { 0f, before[1] + 40 / 3, before[2] + 40 / 3 }, room.Select(Health));

        // Desperation scales with its caster's missing health.
        var desperation = Play.Ability("desperation");
        play.Until(() => me.GetCombatModule().GetCurrentTarget() != null, 10);
        var target = me.GetCombatModule().GetCurrentTarget();
        // At 100 health desperation deals nothing; at 75, with 25 missing, it deals 12.
        SetHealth(me, 100);
        float health = Health(target);
        desperation.Trigger(me);
        Assert.Equal(health, Health(target));
        SetHealth(me, 75);
        desperation.Trigger(me);
        Assert.Equal(health - 12, Health(target));
        play.Until(() => !them.IsDead() && them.GetCombatModule().GetCurrentTarget() != null, 30);
        var theirTarget = them.GetCombatModule().GetCurrentTarget();
        // Only the caster's health counts: with me full and them at 75, their cast still deals 12
        // to their target.
        SetHealth(me, 100);
        SetHealth(them, 75);
        health = Health(theirTarget);
        desperation.Trigger(them);
        Assert.Equal(health - 12, Health(theirTarget));

        // Frenzy adds its mods under its title, refuses to stack, adds its damage and expires.
        SetHealth(me, 1000);
        var frenzy = Play.Ability("frenzy");
        var mod = frenzy.effects[0];
        var combat = me.GetCombatModule();
        Assert.True(mod.CanDoEffect(frenzy, me));
        frenzy.Trigger(me);
        float cast = Time.time;
        Assert.True(combat.HasMod("Frenzy"));
        // While Frenzy's mod is on, CanDoEffect refuses, so a second cast cannot stack.
        Assert.False(mod.CanDoEffect(frenzy, me));
        target = combat.GetCurrentTarget();
        health = Health(target);
        play.Until(() => Health(target) != health, 2);
        // The first hit after the cast deals the base attack damage plus 5.
        Assert.Equal(health - (GameManager.instance.balancing.playerStats.attackDamage + 5), Health(target));
        play.Until(() => !combat.HasMod("Frenzy"), 5);
        // The mod lasts about 4 s from the cast; the range allows for frame steps.
        Assert.InRange(Time.time - cast, 3.98f, 4.05f);
        Assert.True(mod.CanDoEffect(frenzy, me));
    }

    [Fact]
    public void ADeadPlayerRespawnsAtFullHealthAfterTheRespawnTime()
    {
        using var play = new Play().Named();
        play.Race();
        var me = SessionManager.instance.myPlayer;
        var stats = GameManager.instance.balancing.playerStats;

        // Held clear of the enemies, so no hit lands on the frame of the respawn.
        me.Stop();
        me.ChangeHealth(-1000);
        float died = Time.time;
        Assert.True(me.IsDead() && me.isRespawning);
        // Halfway through respawnTime the death panel is up and the ring is about half full.
        Host.Wait(stats.respawnTime / 2);
        Assert.True(play.Shown("DeathPanel"));
        Assert.InRange(Host.Find("RespawnRing", 1).GetComponent<UnityEngine.UI.Image>().fillAmount, 0.45f, 0.55f);
        play.Until(() => !me.IsDead(), stats.respawnTime);
        // Respawn comes respawnTime after death, within a frame's slack, at starting health with
        // the respawning flag cleared.
        Assert.InRange(Time.time - died, stats.respawnTime - 0.02f, stats.respawnTime + 0.04f);
        Assert.Equal((stats.startingHealth, false), (Health(me), me.isRespawning));
        // The death panel hides one frame after the respawn, not on the same frame.
        Host.Frame();
        Assert.False(play.Shown("DeathPanel"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CountdownRunsFromFiveToGoBeforeThePlayersStart(bool seenTutorial)
    {
        using var play = new Play().Named();
        // Runs once with the match tutorial unseen and once with it seen.
        SaveData.Instance.seenTutorialInMatch = seenTutorial;
        play.Do("tap Play");
        play.Until(() => SessionManager.instance, 40);
        var me = SessionManager.instance.myPlayer;
        var them = SessionManager.instance.theirPlayer;
        if (!seenTutorial)
        {
            // Showing the tutorial marks it seen at once. While it stays up, even for 10 s, no
            // countdown starts and the player is not in play.
            play.Until(() => play.Shown("TutorialOverlay"), 5);
            Assert.True(SaveData.Instance.seenTutorialInMatch);
            play.Do("wait 10");
            Assert.False(play.Shown("CountdownPanel"));
            Assert.False(me.GetAliveAndInPlay());
            play.Do("tap TutorialOverlay");
        }

        var labels = new List<string>();
        // Records the label only when it changes, so labels hold the distinct steps in order.
        // Neither player may be in play while the countdown shows, and no tutorial may appear.
        play.Until(() =>
        {
            Assert.False(play.Shown("TutorialOverlay"));
            if (play.Shown("CountdownPanel"))
            {
                string label = play.Text("Countdown");
                if (labels.LastOrDefault() != label)
                {
                    labels.Add(label);
                }
                Assert.False(me.GetAliveAndInPlay() || them.GetAliveAndInPlay());
            }
            return me.GetAliveAndInPlay();
        }, 10);
        Assert.Equal(new[] { "5", "4", "3", "2", "1", "GO" }, labels);
        Assert.True(them.GetAliveAndInPlay());
        Assert.False(play.Shown("CountdownPanel"));
    }

    [Fact]
    public void PlayerAndEnemyStateIsReadBackInTheOrderItWasWritten()
    {
        using var play = new Play().Named();
        play.Race();
        SessionManager.instance.GetComponent<AIController>().enabled = false;
        var me = SessionManager.instance.myPlayer;
        var them = SessionManager.instance.theirPlayer;

        // Before the first contact, so no target ids (unknown views here) are in the stream.
        Play.Ability("frenzy").Trigger(me);
        me.Stop();
        // Values set by hand so the stream carries them; a respawning player reads back as not
        // alive and in play.
        me.isRespawning = true;
        me.respawningProgress = 1.25f;
        SetHealth(me, 63);
        var sent = Written(me.PhotonUpdate);
        var stream = new PhotonStream(false, sent);
        them.PhotonUpdate(stream, new PhotonMessageInfo());
        // The reader takes exactly what was written, leaving nothing over.
        Assert.Equal(0, stream.Count);
        Assert.Equal((true, 1.25f, 63f, false), (them.isRespawning, them.respawningProgress, Health(them), them.GetAliveAndInPlay()));
        // Written again by the reader, every value comes out where it went in.
        Assert.Equal(sent, Written(them.PhotonUpdate));

        var mine = (Enemy)me.TargetsInRoom()[0];
        var theirs = (Enemy)them.TargetsInRoom()[0];
        mine.foundTarget = true;
        SetHealth(mine, 23);
        // A speed mod titled Haste must travel with the enemy's state and show on the reader.
        mine.AddMod(Combat.CombatModType.SPEED, 2, 6, "Haste", "enrage");
        sent = Written(mine.PhotonUpdate);
        stream = new PhotonStream(false, sent);
        theirs.PhotonUpdate(stream, new PhotonMessageInfo());
        Assert.Equal(0, stream.Count);
        Assert.Equal((true, 23f, true), (theirs.foundTarget, Health(theirs), theirs.GetCombatModule().HasMod("Haste")));
        Assert.Equal(sent, Written(theirs.PhotonUpdate));
    }

    [Fact]
    public void PopupsCloseAsTheirKindAllowsAndTheNicknameMustNotBeEmpty()
    {
        using var play = new Play();
        // Without Named, an outside tap leaves the first-run popup open, and it offers no close
        // button.
        play.Do("wait 4", "tap PopupClickthrough");
        Assert.True(play.Shown("NicknameInput"));
        Assert.False(play.Shown("PopupClose"));
        Assert.False(play.Button("PopupButton").interactable);
        play.Do("type NicknameInput Bo");
        Assert.True(play.Button("PopupButton").interactable);
        // Typing nothing empties the field and disables the button again.
        play.Do("type NicknameInput");
        Assert.False(play.Button("PopupButton").interactable);

        // Unlike the nickname popup, the delete prompt has a close button and shuts on an outside
        // tap, leaving no DataDelete and no popup content.
        play.Do("type NicknameInput Bo", "tap PopupButton", "tap DeleteData");
        Assert.True(play.Shown("DeletePrompt"));
        Assert.True(play.Shown("PopupClose"));
        play.Do("tap PopupClickthrough");
        Assert.False(play.Shown("PopupPanel"));
        Assert.Null(UnityEngine.Object.FindObjectOfType<DataDelete>());
        Assert.Equal(0, Popup.contentAnchor.childCount);
        // The confirm's listener went with it: the button no longer deletes anything.
        Popup.button.onClick.Invoke();
        // The nickname saved earlier is still stored.
        Assert.Equal("Bo", PlayerPrefs.GetString("user_nickname"));
    }

    [Theory]
    [InlineData(DisconnectCause.InvalidRegion, "Failed to connect. You're playing from an invalid region.")]
    [InlineData(DisconnectCause.ExceptionOnConnect, "Failed to connect.")]
    [InlineData(DisconnectCause.MaxCcuReached, null)]
    public void ConnectFailureShowsItsMessageOrRetriesIntoTheAIGame(DisconnectCause cause, string message)
    {
        using var play = new Play().Named();
        // Makes connecting fail with the given cause.
        PhotonServer.ConnectFailure = cause;
        float tapped = Time.time;
        play.Do("tap Play");
        // A null message marks the cause that shows no popup and ends in the AI game.
        if (message == null)
        {
            play.Until(() => GameSceneManager.instance.isAIGame, 10);
            // The Play delay, then four failed attempts a second apart.
            Assert.InRange(Time.time - tapped, 4.5f, 4.7f);
            Assert.False(play.Shown("PopupPanel"));
            return;
        }
        // Other causes show their text in an error popup with no transition pane; closing it
        // empties the popup and starts no AI game.
        play.Until(() => play.Shown("ErrorMessage(Clone)"), 5);
        Assert.Equal(message, play.Text("ErrorMessage(Clone)"));
        Assert.False(play.Shown("TransitionPane"));
        play.Do("tap PopupButton");
        Assert.False(play.Shown("PopupPanel"));
        Assert.Equal(0, Popup.contentAnchor.childCount);
        Assert.False(GameSceneManager.instance.isAIGame);
    }
}
