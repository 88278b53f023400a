/*
 * Marks a board piece with its badge, the cell number from 1.
 */
using UnityEngine;

public class GamePieceController : MonoBehaviour {
	public int badge;
	public OutlineController Outline;
}
