/*
 * Loads every prefab under Resources/Prefabs/_stages and builds one key per stage, STAGENUM_0
 * through STAGENUM_69, for a fixed count of 70.
 */
using HyperCasual;
using UnityEngine;

public class StageDataFactory : SingletonMonoBehaviour<StageDataFactory> {
	static readonly int stageNum = 70;
	static readonly string KEY_PREF = "STAGENUM_";

	public void MakeStageData () {
		GameObject[] stagePrefabArray = Resources.LoadAll<GameObject> ("Prefabs/_stages");
		for (int i = 0; i < stageNum; i++) {
			string key = KEY_PREF + i.ToString ();
		}
	}
}
