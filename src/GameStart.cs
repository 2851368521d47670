/*
 * Clears the transition state and fires the start trigger on the session names' Animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStart : MonoBehaviour{
	void Start () {
        TransitionUI.instance.SetState(TransitionUI.State.NONE);
        SessionManager.instance.names.GetComponent<Animator>().SetTrigger("start");
    }
}
