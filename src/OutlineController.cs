/*
 * Plays an outline sprite's alpha and scale tweens; when a non-looping run ends, it clears the
 * owner's or shared obstacle's reference, renames itself and returns to the pool.
 */
using UnityEngine;

public class OutlineController : MonoBehaviour {
	public UISprite sprite;
	public TweenAlpha alpha;
	public TweenScale scale;
	public GamePieceController owner;
	public bool loop = true;

	void Start () {
		
	}
	public void check ()
	{
		// Looping outlines restart both tweens instead of despawning.
		if (loop) {
			activate(true);
			return;
		}
		
		if (owner != null) {
			owner.Outline = null;
			name = "Outline";
		}
		else {
			name = "Outline3";
			GameObjectHelper.Instance.OutlineObstacle = null;
		}
		SelvilinPoolManager.Despawn(gameObject);
	}
	public void activate (bool toggle)
	{
		alpha.enabled = toggle;
		// Rewind first so each call that switches it on replays from the start.
		alpha.ResetToBeginning();
		if (toggle)
			alpha.PlayForward();
		
		scale.enabled = toggle;
		scale.ResetToBeginning();
		if (toggle)
			scale.PlayForward();
	}
}
