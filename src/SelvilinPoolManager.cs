/*
 * Despawn deactivates an object and keeps it in a static list.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelvilinPoolManager {
	static List<GameObject> pool = new List<GameObject>();
	
	public static void Despawn(GameObject target) {
		target.SetActive(false);
		pool.Add(target);
	}
}
