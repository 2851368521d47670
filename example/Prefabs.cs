using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The prefabs the game loads by path or holds in inspector fields, built as assets.
/// </summary>
public static class Prefabs
{
    public static GameObject NicknameEntry, ErrorMessage, DeleteConfirm, UpgradePanel, LibraryPane, LineBreak, Cosmetic, CosmeticRow;

    public static void Register()
    {
        var male = Engine.Asset(() => Model("MaleCharacter"));
        var female = Engine.Asset(() => Model("FemaleCharacter"));
        var player = Engine.Asset(() => Player(male, female));
        var enemy = Engine.Asset(() => Enemy("Enemy", "balancing/EnemyStats", false));
        var boss = Engine.Asset(() => Enemy("Boss", "balancing/BossStats", true));
        Engine.RegisterPrefab("prefabs/Player", player);
        Engine.RegisterPrefab("prefabs/Enemy", enemy);
        Engine.RegisterPrefab("prefabs/Boss", boss);
        Engine.RegisterPrefab("prefabs/NetworkedPlayer", Networked("NetworkedPlayer", player));
        Engine.RegisterPrefab("prefabs/NetworkedEnemy", Networked("NetworkedEnemy", enemy));
        Engine.RegisterPrefab("prefabs/NetworkedBoss", Networked("NetworkedBoss", boss));
        Engine.RegisterPrefab("SessionMessenger", Engine.Asset(() =>
        {
            var go = Obj("SessionMessenger");
            go.AddComponent<PhotonView>();
            go.AddComponent<SessionMessenger>();
            return go;
        }));
        Engine.RegisterPrefab("prefabs/Encounter", Engine.Asset(() =>
        {
            var go = Obj("Encounter");
            go.AddComponent<Encounter>();
            return go;
        }));
        Engine.RegisterPrefab("prefabs/Healthbar", Engine.Asset(() => HealthBar("EnemyHealth", null)));
        Engine.RegisterPrefab("AbilityUI", Engine.Asset(Card));
        Engine.RegisterPrefab("ManaNode", Engine.Asset(() => Picture("ManaNode", null).gameObject));
        Engine.RegisterPrefab("FloatingText", Engine.Asset(() =>
        {
            var go = Obj("FloatingText");
            go.AddComponent<Animator>();
            var floating = go.AddComponent<FloatingText>();
            Set(floating, "textToFloat", Label("FloatingNumber", go.transform));
            Set(floating, "iconToFloat", Picture("FloatingIcon", go.transform));
            return go;
        }));
        Engine.RegisterPrefab("EffectUI", Engine.Asset(() =>
        {
            var go = Obj("EffectUI");
            Set(go.AddComponent<EffectVis>(), "icon", Picture("EffectIcon", go.transform));
            return go;
        }));

        NicknameEntry = Engine.Asset(() =>
        {
            var go = Obj("NicknameEntry");
            Label("NicknamePrompt", go.transform, "CHOOSE A NICKNAME");
            go.AddComponent<NicknameInput>().nicknameInput = Obj("NicknameInput", go.transform).AddComponent<InputField>();
            return go;
        });
        ErrorMessage = Engine.Asset(() => Label("ErrorMessage", null).gameObject);
        DeleteConfirm = Engine.Asset(() =>
        {
            var go = Obj("DeleteConfirm");
            Label("DeletePrompt", go.transform, "DELETE ALL PROGRESS?");
            go.AddComponent<DataDelete>();
            return go;
        });
        UpgradePanel = Engine.Asset(() =>
        {
            var go = Obj("UpgradePanel");
            var upgrade = go.AddComponent<UpgradeUI>();
            Set(upgrade, "icon", Picture("UpgradeIcon", go.transform));
            Set(upgrade, "title", Label("UpgradeTitle", go.transform));
            Set(upgrade, "desc", Label("UpgradeDesc", go.transform));
            Set(upgrade, "manaLabel", Label("UpgradeMana", go.transform));
            Set(upgrade, "costLabel", Label("UpgradeGold", go.transform));
            return go;
        });
        LibraryPane = Engine.Asset(() => Pane("LibraryPane", null, true, true).gameObject);
        LineBreak = Engine.Asset(() => Rect(Obj("LineBreak"), 10).gameObject);
        Cosmetic = Engine.Asset(() =>
        {
            var button = Btn("Cosmetic", null);
            var icon = button.gameObject.AddComponent<EquipmentIcon>();
            icon.button = button;
            icon.lockIcon = Label("Locked", button.transform, "LOCKED").gameObject;
            return button.gameObject;
        });
        CosmeticRow = Engine.Asset(() => Obj("CosmeticRow"));
    }

    /// <summary>A character model: an Animator and, per slot, one child object for each look.</summary>
    public static GameObject Model(string name)
    {
        var go = Obj(name);
        go.AddComponent<Animator>();
        var visuals = go.AddComponent<CharacterVisuals>();
        visuals.hairs = Parts(go, "Hair");
        visuals.bodies = Parts(go, "Body");
        visuals.hands = Parts(go, "Hands");
        visuals.pants = Parts(go, "Pants");
        visuals.boots = Parts(go, "Boots");
        visuals.weapons = Parts(go, "Weapon");
        return go;
    }

    static GameObject[] Parts(GameObject model, string slot)
    {
        return Enumerable.Range(0, 3).Select(i => Obj(slot + i, model.transform)).ToArray();
    }

    static void Animations(CharacterAnimations anim)
    {
        anim.idle = "Idle";
        anim.walk = "Walk";
        anim.attack = "Attack";
        anim.damage = "Damage";
        anim.die = "Die";
    }

    static void Radius(GameObject go, float radius)
    {
        go.AddComponent<SphereCollider>().radius = 0.5f;
        var child = Obj("CombatRadius", go.transform);
        child.AddComponent<CombatRadius>();
        var trigger = child.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = radius;
    }

    static GameObject Player(GameObject male, GameObject female)
    {
        var go = Obj("Player");
        var player = go.AddComponent<Player>();
        var health = go.AddComponent<Health>();
        health.isPlayerBar = true;
        Set(health, "healthBarAnchor", go.transform);
        Set(health, "healthBarColour", Color.green);
        var combat = go.AddComponent<Combat>();
        player.anim = go.AddComponent<CharacterAnimations>();
        Animations(player.anim);
        Set(player, "combat", combat);
        Set(player, "health", health);
        player.maleCharacter = male;
        player.femaleCharacter = female;
        Radius(go, 3f);
        return go;
    }

    static GameObject Enemy(string name, string stats, bool isBoss)
    {
        var go = Obj(name);
        var health = go.AddComponent<Health>();
        health.isBoss = isBoss;
        Set(health, "healthBarAnchor", go.transform);
        Set(health, "healthBarColour", Color.red);
        var combat = go.AddComponent<Combat>();
        var enemy = go.AddComponent<Enemy>();
        var anim = go.AddComponent<CharacterAnimations>();
        anim.animator = go.AddComponent<Animator>();
        Animations(anim);
        Set(enemy, "stats", Load<EnemyStats>(stats));
        Set(enemy, "anim", anim);
        Set(enemy, "health", health);
        Set(enemy, "combat", combat);
        Radius(go, 2f);
        return go;
    }

    static GameObject Networked(string name, GameObject character)
    {
        return Engine.Asset(() =>
        {
            var go = Obj(name);
            go.AddComponent<PhotonView>();
            go.AddComponent<CharacterMessenger>().characterPrefab = character;
            return go;
        });
    }

    public static GameObject HealthBar(string name, Transform parent)
    {
        var go = Obj(name, parent);
        var bar = go.AddComponent<HealthUI>();
        var slider = Bar(name + "Bar", go.transform);
        Set(bar, "slider", slider);
        Set(bar, "barColour", slider.gameObject.AddComponent<Image>());
        Set(bar, "bg", Picture(name + "Background", go.transform));
        Set(bar, "barColourAlive", Color.green);
        Set(bar, "barColourDead", Color.grey);
        Set(bar, "respawnIcon", Label(name + "Respawn", go.transform, "RESPAWNING", false).gameObject);
        Set(bar, "bossText", Label(name + "Boss", go.transform, "BOSS", false).gameObject);
        return go;
    }

    static GameObject Card()
    {
        var go = Obj("Card");
        go.AddComponent<Image>();
        var card = go.AddComponent<AbilityUI>();
        card.button = go.AddComponent<Button>();
        card.titleText = Label("CardTitle", go.transform);
        card.costText = Label("CardCost", go.transform);
        card.icon = Picture("CardIcon", go.transform);
        card.costIcon = Picture("CardManaIcon", go.transform);
        card.cooldownOverlay = Picture("Cooldown", go.transform);
        return go;
    }

    /// <summary>An ability card of the loadout screens; the set button only where it is used.</summary>
    public static AbilityPane Pane(string name, Transform parent, bool withSet, bool withProgress)
    {
        var go = Obj(name, parent);
        Rect(go, 200);
        var pane = go.AddComponent<AbilityPane>();
        Set(pane, "titleLabel", Label("Title", go.transform));
        Set(pane, "descLabel", Label("Desc", go.transform));
        Set(pane, "costLabel", Label("Mana", go.transform));
        Set(pane, "levelLabel", Label("Level", go.transform));
        Set(pane, "icon", Picture("Icon", go.transform));
        Set(pane, "iconHolder", Picture("IconHolder", go.transform));
        Set(pane, "textNormal", Color.white);
        Set(pane, "textDisabled", Color.grey);
        if (withProgress)
        {
            Set(pane, "levelProgress", Bar("Cards", go.transform));
            Set(pane, "levelProgressLabel", Label("CardsCount", go.transform));
            pane.upgradeButton = Btn("Upgrade", go.transform, "UPGRADE", null, false);
            pane.upgradeCostLabel = Label("UpgradeCost", pane.upgradeButton.transform);
        }
        if (withSet)
        {
            pane.setButton = Btn("Equip", go.transform);
            pane.setButtonText = Label("EquipLabel", pane.setButton.transform);
        }
        return pane;
    }
}
