/*
 * Turns Photon match events into end-of-match messages and rewards. Each event carries a player
 * ID, which is compared with the local player's ID to tell whether it concerns this player. The
 * first PLAYER_FINISH decides the winner. A non-master client then sends READY_TO_END to the
 * master, and the master rewards itself when that arrives; a lone player is rewarded at once. If
 * the other player disconnects, AutoWin broadcasts a finish for the local player.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventManager : MonoBehaviour {
    public Text myMessage;
    public Text theirMessage;

    public bool foundWinner;
    public bool winnerIsMe;

	void Start () {
        PhotonNetwork.OnEventCall += this.OnEvent;

        FindObjectOfType<PhotonLauncher>().OnPlayerDisconnected += AutoWin;
    }
    
    void OnEvent(byte eventCode, object content, int senderId)
    {
        // Casts content to int for every event code, so each event reaching this handler must
        // carry a player ID.
        bool me = (int)content == PhotonNetwork.player.ID;

        GameEvent eventType = (GameEvent)eventCode;
        switch (eventType) {
            case GameEvent.PLAYER_QUIT: {
                SetMessage(me,  "Conceded");
                break;
            }
            case GameEvent.PLAYER_FINISH: {
                PlayerFinished(me);
                break;
            }
            case GameEvent.READY_TO_END: {
                RewardManager.Instance.GiveVictoryReward(winnerIsMe);
                break;
            }
            case GameEvent.PLAYER_DIE: {
                SetMessage(me,  "Died");
                break;
            }
        }
    }

    private void PlayerFinished(bool isMe) {
        // Later finish events are ignored, so the first finisher stays the winner.
        if (!foundWinner) {
            foundWinner = true;
            winnerIsMe = isMe;

            // Stop both
            if (PhotonNetwork.isMasterClient) {
                // Only the master halts both players.
                SessionManager.instance.myPlayer.Stop();
                SessionManager.instance.theirPlayer.Stop();
            }

            if (PhotonNetwork.otherPlayers.Length == 0) {
                RewardManager.Instance.GiveVictoryReward(winnerIsMe);
            } else if (!PhotonNetwork.isMasterClient) {
                var options = RaiseEventOptions.Default;
                options.Receivers = ReceiverGroup.MasterClient;
                PhotonNetwork.RaiseEvent((byte)GameEvent.READY_TO_END, PhotonNetwork.player.ID, false, options);
                // A non-master client rewards itself immediately with its own result; the master
                // waits for READY_TO_END and then uses winnerIsMe.
                RewardManager.Instance.GiveVictoryReward(isMe);
            }
        }
    }

    private void AutoWin() {
        Debug.Log("AutoWin");

        var options = RaiseEventOptions.Default;
        options.Receivers = ReceiverGroup.All;

        // Receivers is All, which includes this client, so the local OnEvent sees its own ID and
        // records itself as winner unless a winner was already found.
        PhotonNetwork.RaiseEvent((byte)GameEvent.PLAYER_FINISH, PhotonNetwork.player.ID, false, options);
    }

    private void SetMessage(bool me, string message) {
        Text targetMessage = me ? myMessage : theirMessage;
        
        if (targetMessage == null) {
            return;
        }

        // Shows the panel that holds the label, not just the text.
        targetMessage.transform.parent.gameObject.SetActive(true);
        targetMessage.text = message;
    }

    void OnDestroy() {
        PhotonNetwork.OnEventCall -= this.OnEvent;
    }
}
