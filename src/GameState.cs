/// <summary>
/// Whether play has begun; tweenCam switches it to IN_GAME.
/// </summary>
public enum GameState {
	PRE_GAME,
	IN_GAME
}
