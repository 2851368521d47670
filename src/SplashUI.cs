/*
 * Shows a splash screen and loads the scene named by sceneToLoad 3.5 seconds after Start, calling
 * NextScene through Invoke by its method name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class SplashUI : MonoBehaviour
{
	public VideoClip video;
	private VideoPlayer player;

	enum State
	{
		START,
		PLAYING,
		TRANSITIONING
	}

	public string sceneToLoad;

	State state;
	public float delayBeforeTransition;

	void Start()
	{
		Invoke("NextScene", 3.5f);
	}

	private void NextScene()
	{
		Debug.Log("Next scene");
		SceneManager.LoadScene(sceneToLoad);
	}
}
