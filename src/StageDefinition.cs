/*
 * One stored stage: joined challenge and colour strings, board size and difficulty.
 */
using UnityEngine;

public class StageDefinition {
	public string challenge;
	public string color;
	public Vector2 stageSize;
	public int difficulty;
}
