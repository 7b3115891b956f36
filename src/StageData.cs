/*
 * Asset describing one stage pack: its purchase and progress data, its fixed stage list and its
 * random-stage list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (fileName = "StageData", menuName = "ScriptableObject/StageData")]
public class StageData : ScriptableObject {
	public IAPStageData iapStageData;
	public List<Stage> stageList = new List<Stage> ();
	public List<RandomStage> randomStageList = new List<RandomStage> ();

}
