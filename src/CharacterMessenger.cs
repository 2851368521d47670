using System.Linq;
using UnityEngine;

public class CharacterMessenger : Photon.MonoBehaviour, Character
{
    [SerializeField] public GameObject characterPrefab;

    private Character character;

    private int playerUID;

    private void Awake()
    {
        //Instantiate the character itself
        GameObject characterGO = Instantiate(characterPrefab, transform);
        character = characterGO.GetComponent<Character>();
        character.Link(this);
        // playerUID still holds its default here unless SetPlayer ran earlier; later SetPlayer
        // calls go straight to the character.
        character.SetPlayer(playerUID);
    }

    public bool IsMine() { return photonView.isMine; }
    /// <summary>
    /// Because the target is All, the local character also changes only when the RPC arrives, the
    /// same way as on other clients.
    /// </summary>
    public void SetDeath(bool isDead) { photonView.RPC("RPCSetDeath", PhotonTargets.All, isDead); }
    public void ChangeHealth(float delta, bool ignoreDeath, string effect) { photonView.RPC("RPCChangeHealth", PhotonTargets.All, delta, ignoreDeath, effect); }
    public void ShowHealthChange(float delta, string effect) { photonView.RPC("RPCShowHealthChange", PhotonTargets.All, delta, effect); }
    public void PlayAnimation(AnimationAction animAction, bool on) { photonView.RPC("RPCPlayAnimation", PhotonTargets.All, animAction, on); }
    public void AddMod(Combat.CombatModType modType, float delta, float time, string modName, string iconName) { photonView.RPC("RPCAddMod", PhotonTargets.All, modType, delta, time, modName, iconName); }
    public void ShowCombatText(string icon, string text) { photonView.RPC("RPCShowCombatText", PhotonTargets.All, icon, text); }

    [PunRPC] private void RPCSetDeath(bool isDead) { character.SetDeath(isDead);  }
    [PunRPC] private void RPCChangeHealth(float delta, bool ignoreDeath, string effect) { character.ChangeHealth(delta, ignoreDeath, effect); }
    [PunRPC] private void RPCShowHealthChange(float delta, string effect) { character.ShowHealthChange(delta, effect);  }
    [PunRPC] private void RPCPlayAnimation(AnimationAction animAction, bool on) {character.PlayAnimation(animAction, on); }
    [PunRPC] private void RPCAddMod(Combat.CombatModType modType, float delta, float time, string modName, string iconName) { character.AddMod(modType, delta, time, modName, iconName); }
    [PunRPC] private void RPCShowCombatText(string icon, string text) { character.ShowCombatText(icon, text); }

    /// <summary>
    /// The messenger is the end that the inner character links to, so it takes no link and no
    /// stream updates of its own.
    /// </summary>
    public void Link(Character messenger) { }
    public void PhotonUpdate(PhotonStream stream, PhotonMessageInfo info) { }


    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        character.PhotonUpdate(stream, info);
    }

    /// <summary>
    /// Returns the Photon view ID, which is a different value from the player UID passed to
    /// SetPlayer.
    /// </summary>
    public int GetUID()
    {
        return photonView.viewID;
    }

    public void SetPlayer(int playerUID)
    {
        if (character != null)
        {
            character.SetPlayer(playerUID);
        }
        else
        {
            this.playerUID = playerUID;
        }
    }

    public bool IsDead()
    {
        return character.IsDead();
    }

    public Health GetHealth()
    {
        return character.GetHealth();
    }

    public Combat GetCombatModule()
    {
        return character.GetCombatModule();
    }

    public Character GetActual()
    {
        return character;
    }
}
