/*
 * Gives the rest of the game one registered holder of the scene's labels, audio, panels and
 * tweens, all wired in by the scene. Clearing a board destroys the children of its piece, line and
 * checker panels. tweenCam enables and plays the camera tween and sets the game state to IN_GAME.
 * Only the first instance registers, and later ones log an error.
 */
using UnityEngine;
using System.Collections;

public class GameObjectHelper : MonoBehaviour {
	static GameObjectHelper instance;
	
	public UILabel limitSolutionText;
	public UILabel limitTimeText;
	public UILabel frenzyText;
	public UILabel challengeText;
	public AudioSource sound;
	public AudioSource music;
	public AudioClip challengeSound;
	public AudioClip OSTArcadeGame;
	public GameObject ChallengeFlare;
	public GameObject HomeArcade;
	public Transform PerfectGreatCoolContainer;
	public Transform PiecePanel;
	public Transform DummyLinePanel;
	public Transform CheckerPanel;
	public Transform SubPiecePanel;
	public Transform SubDummyLinePanel;
	public Transform SubCheckerPanel;
	public Transform SubPiecePanel2;
	public Transform SubDummyLinePanel2;
	public Transform SubCheckerPanel2;
	public TweenPosition White1Pos;
	public TweenPosition White2Pos;
	public TweenPosition Grey1Pos;
	public TweenPosition Grey2Pos;
	public TweenPosition Black1Pos;
	public TweenPosition Black2Pos;
	public TweenRotation White1Rot;
	public TweenRotation White2Rot;
	public TweenRotation Grey1Rot;
	public TweenRotation Grey2Rot;
	public TweenRotation Black1Rot;
	public TweenRotation Black2Rot;
	public TweenPosition cameraTween;
	public TimeExtenderController timeExtender;
	public OutlineController OutlineObstacle;
	public bool isRetrying;
	public GameState gameState;
	
	public static GameObjectHelper Instance {
		get {
			return instance;
		}
	}
	
	public float deltaTime {
		get {
			return Time.deltaTime;
		}
	}
	
	/// <summary>
	/// A destroyed earlier instance compares equal to null here, so the helper of a rebuilt scene
	/// replaces it.
	/// </summary>
	private void Awake() {
		if(instance != null)
			Debug.LogError("Multiple instances");
		else
			instance = this;
	}
	
	public void showFrenzy(bool show) {
		// The label stays in place, and only its alpha switches between 1 and 0.
		frenzyText.alpha = show ? 1 : 0;
	}
	
	public void showChallengeAlpha(bool show) {
		challengeText.alpha = show ? 1 : 0;
	}
	
	IEnumerator ChangeBG(AudioClip clip) {
		music.clip = clip;
		music.Play();
		yield break;
	}
	
	public void ClearBoard0() {
		Clear(SubPiecePanel);
		Clear(SubDummyLinePanel);
		Clear(SubCheckerPanel);
	}
	
	public void ClearBoard1() {
		Clear(SubPiecePanel2);
		Clear(SubDummyLinePanel2);
		Clear(SubCheckerPanel2);
	}
	
	void Clear(Transform panel) {
		// Destroy only queues the removal for the end of the frame, so the panel keeps these
		// children, and childCount stays the same, until then.
		for (int i = panel.childCount - 1; i >= 0; i--)
			Destroy(panel.GetChild(i).gameObject);
	}
	
	void tweenCam() {
		cameraTween.enabled = true;
		cameraTween.PlayForward();
		gameState = GameState.IN_GAME;
	}
}
