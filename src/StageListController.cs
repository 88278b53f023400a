/*
 * A component holding one list of stored stage definitions.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageListController : MonoBehaviour {
	public List<StageDefinition> stageDefinition = new List<StageDefinition>();
}
