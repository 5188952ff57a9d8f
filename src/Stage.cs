/*
 * Scene root that links the game UI to the match. It adds a light effect and background sounds
 * only when GlobalDefine.PhoneLevel is above 0, and it pauses, resumes or restarts play by setting
 * Time.timeScale or forwarding to Match.
 */
using UnityEngine;

public class Stage : MonoBehaviour {

	public GameUI gameUI;
	public Match match;
    public GameObject lightEffect;

    private void Awake() {
        if (GlobalDefine.PhoneLevel > 0) {
            GameObject go = Object.Instantiate(lightEffect) as GameObject;
            go.transform.parent = transform;
        }
    }

	private void Start () {

	    if (Audio.instance && GlobalDefine.PhoneLevel > 0)
        {
            Audio.instance.playSound(Audio.STATE_AUDIO_NAME.PLAY_GAME_BACK);
            Audio.instance.playSound(Audio.STATE_AUDIO_NAME.BACKGROUND);
        }
		Time.timeScale = 1;
	}
    
	private void Update () {

	}

	public void pauseGame(){
		Time.timeScale = 0;
        Debug.Log("@o@GAME PAUSE");
	}

	public void unPauseGame(){
		Time.timeScale = 1;
	}

	/// <summary>
	/// Restart has two phases: the begin call resets the score and round displays to 0, and the end
	/// call hides the failure panel.
	/// </summary>
	public void restartGameTweenBegin(){
		Debug.Log("restartTimeBegin:"+Time.time + " rTime:"+Time.realtimeSinceStartup);
		match.restartMatchTweenBegin();
		gameUI.updateScore(0 , 0);
		gameUI.updateRound(0 , 0);
	}
	public void restartGameTweenEnd(){
		match.restartMatchTweenEnd();
		gameUI.myFail.gameObject.SetActiveRecursively(false);
	}

	public void resumeGame(){
		match.resumeMatch();
	}


}
