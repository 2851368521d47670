/// <summary>
/// Contract for a networked combat character: ownership and player ID, Photon state sync, death,
/// health changes with effect names, animations, timed combat modifiers, combat text, and access to
/// its Health and Combat modules.
/// </summary>
public interface Character
{
	bool IsMine();
	int GetUID();
	void SetPlayer(int playerUID);
    void Link(Character messenger);
	void PhotonUpdate(PhotonStream stream, PhotonMessageInfo info);
	bool IsDead();
    void SetDeath(bool isDead);
	void ChangeHealth(float delta, bool ignoreDeath = false, string effect = "");
	void ShowHealthChange(float delta, string effect);
	void PlayAnimation(AnimationAction animAction, bool on);
	void AddMod(Combat.CombatModType modType, float delta, float time, string modName, string iconName);
	void ShowCombatText(string icon, string text);
	Health GetHealth();
	Combat GetCombatModule();
}
