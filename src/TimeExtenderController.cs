/*
 * Each use below ArcadeGenerator.TIME_EXTENDER_LIMIT adds 10 to stageTime. Once uses reach the
 * limit, the time label shows and further uses add nothing.
 */
using UnityEngine;

public class TimeExtenderController : MonoBehaviour {
	public void use() {
		if(ArcadeGenerator.Instance.timeExtenderUsage < ArcadeGenerator.TIME_EXTENDER_LIMIT) {
			ArcadeGenerator.Instance.timeExtenderUsage += 1;
			GameStageController.Instance.stageTime += 10;
		}
		if(ArcadeGenerator.Instance.timeExtenderUsage >= ArcadeGenerator.TIME_EXTENDER_LIMIT)
			GameObjectHelper.Instance.limitTimeText.alpha = 1;
	}
}
