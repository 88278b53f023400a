/*
 * Holds the current stage's settings and lays the stage out on board 0. LoadStage needs stageSize,
 * stageChallenge and stageColor to be set first. It adds one piece per cell under SubPiecePanel,
 * plus one named line under SubDummyLinePanel for each pair of consecutive challenge cells sharing
 * a colour.
 */
using UnityEngine;

public class GameStageController : MonoBehaviour {
	static GameStageController instance;
	
	public const float PIECE_SPACING = 150.0f;
	
	public int stage;
	public float currentStageTimes;
	public float stageTime;
	public int maxPerfectStreak;
	public int perfectStreak;
	public int perfectCount;
	public int greatCount;
	public int coolCount;
	public bool isAlarmFinished;
	public string stageChallenge;
	public string stageColor;
	public Vector2 stageSize;
	
	public static GameStageController Instance {
		get {
			return instance;
		}
	}
	
	private void Awake() {
		if(instance != null)
			Debug.LogError("Multiple instances");
		else
			instance = this;
	}
	
	// Lays the requested stage out on board 0: a piece for each cell, a line for each step of the challenge.
	public void LoadStage(int stage) {
		this.stage = stage;
		int x = (int) stageSize.x;
		for (int badge = 1; badge <= x * (int) stageSize.y; badge++) {
			GameObject piece = new GameObject("Piece" + badge);
			piece.transform.parent = GameObjectHelper.Instance.SubPiecePanel;
			// Cells run row by row from the top left, so on a 3-wide board badge 5 lands at column
			// 1, row 1, which is (150, -150).
			piece.transform.localPosition = new Vector3((badge - 1) % x * PIECE_SPACING, -((badge - 1) / x) * PIECE_SPACING, 0.0f);
			piece.AddComponent<GamePieceController>().badge = badge;
		}
		string[] challenge = stageChallenge.Split('#');
		string[] color = stageColor.Split('#');
		for (int i = 1; i < challenge.Length; i++) {
			// No line joins cells of different colours, so 1#2#5 with red#red#blue gives only
			// Line1-2-red.
			if(color[i] == color[i - 1]) {
				GameObject line = new GameObject("Line" + challenge[i - 1] + "-" + challenge[i] + "-" + color[i]);
				line.transform.parent = GameObjectHelper.Instance.SubDummyLinePanel;
			}
		}
	}
}
