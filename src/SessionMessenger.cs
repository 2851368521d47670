/*
 * Photon RPC bridge for SessionManager. Each Send method calls an RPC by method name, and each
 * [PunRPC] handler forwards to the manager method of the same name on the receiving client. Awake
 * registers the messenger with SessionManager.instance, so the manager must already exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class SessionMessenger : Photon.MonoBehaviour
{
	SessionManager sessionManager;

	private void Awake()
	{
		sessionManager = SessionManager.instance;
		sessionManager.RegisterMessenger(this);
	}

	public void SendRegisterPlayers(int myPlayerID, int theirPlayerID, float bossZ)
	{
		// Sent to Others only, so the master does not register the players a second time.
		photonView.RPC("RegisterPlayers", PhotonTargets.Others, myPlayerID, theirPlayerID, bossZ);
	}

	public void SendAppearanceData(EquipmentManager.Gender gender, Dictionary<EquipmentSlot, int> appearance)
	{
		// Flattens the appearance into seven ints in a fixed slot order that SetAppearanceData
		// must match; every slot must be present or the lookup throws.
		photonView.RPC("SetAppearanceData", PhotonTargets.Others, (int)gender, appearance[EquipmentSlot.BODY], appearance[EquipmentSlot.BOOTS],
			appearance[EquipmentSlot.HAIR], appearance[EquipmentSlot.HANDS], appearance[EquipmentSlot.PANTS], appearance[EquipmentSlot.WEAPON]);
	}

	[PunRPC]
	void SetAppearanceData(int gender, int appearanceBody, int appearanceBoots, int appearanceHair, int appearanceHands, int appearancePants, int appearanceWep)
	{
		// Rebuilds the dictionary in the parameter order used by SendAppearanceData, then casts
		// the int back to Gender.
		Dictionary<EquipmentSlot, int> appearance = new Dictionary<EquipmentSlot, int>();
		appearance.Add(EquipmentSlot.BODY, appearanceBody);
		appearance.Add(EquipmentSlot.BOOTS, appearanceBoots);
		appearance.Add(EquipmentSlot.HAIR, appearanceHair);
		appearance.Add(EquipmentSlot.HANDS, appearanceHands);
		appearance.Add(EquipmentSlot.PANTS, appearancePants);
		appearance.Add(EquipmentSlot.WEAPON, appearanceWep);

		sessionManager.SetAppearance((EquipmentManager.Gender)gender, appearance);
	}

	[PunRPC]
	void RegisterPlayers(int myPlayerID, int theirPlayerID, float bossZ)
	{
		sessionManager.RegisterPlayers(myPlayerID, theirPlayerID, bossZ);
	}

	public void SendStartGame()
	{
		// All includes the sender, so the master runs StartGame as well.
		photonView.RPC("StartGame", PhotonTargets.All);
	}

	[PunRPC]
	void StartGame()
	{
		sessionManager.StartGame();
	}

	public void SendStartCountdown()
	{
		// In a two-player room, Others means only the master receives this request from the
		// non-master.
		photonView.RPC("StartCountdown", PhotonTargets.Others);
	}

	[PunRPC]
	void StartCountdown()
	{
		sessionManager.StartCountdown();
	}

	public void SendCountdown(int count)
	{
		// Sent to All so the master's own countdown text updates too.
		photonView.RPC("Countdown", PhotonTargets.All, count);
	}

	[PunRPC]
	void Countdown(int count)
	{
		sessionManager.Countdown(count);
	}
}
