/*
 * Keeps the stage packs and the current selection, and instantiates the prefab for the level being
 * played. For the free pack, the level is StageScoreManager's highest cleared ID plus one. Special
 * trial stages are inserted at a first level and then at fixed intervals. For other packs, the
 * level comes from currentIndex. ProgressStageNum and UnClockNext move the level and pack progress
 * forward between calls.
 */
using System.Collections.Generic;
using UniRx;
using TMPro;
using System;
using UnityEngine;
using System.Linq;
using SolroTix;
using HyperCasual;

public class StageObjectFactory : SingletonMonobehaviour<StageObjectFactory> {
    [SerializeField]
    [Header ("課金用ステージのおためし版リスト")]
    StageData specialStageData = default;

    [SerializeField]
    [Header ("ステージのリスト")]
    List<StageData> stageDataList = default;

	StageData currentStageData;
    public List<StageData> StageDataList { get { return stageDataList; } }
    private int currentIndex;
    private int bestIndex;

	[SerializeField]
	[Header ("最初に課金ステージの案内を出すレベル（１始まり）")]
	int spStageFirstAppearLevel = 80;
	[SerializeField]
	[Header ("課金用ステージをレベルいくつごとに表示するか（１始まり）")]
	int spStageInterval = 50;

	[SerializeField] TextMeshProUGUI levelNumberText = default;
    static readonly string LEVELTEXT = "LevelText";

    List<GameObject> freeStagePrefabList = new List<GameObject> ();

    //プロパティ
    //現在の０スタートのインデックス
    public int CurrentIndex { get { return currentIndex; } set { currentIndex = value; } }

    public int BestIndex { get { return bestIndex; } set { bestIndex = value; } }

    private List<GameObject> FreeStagePrefabList {
        get {
			// Loaded from Resources only while the list is empty. Sorting is by name string, so
			// "10" sorts before "2".
			if (freeStagePrefabList.Count == 0) {
				var stagePrefabs = Resources.LoadAll<GameObject> ("Prefabs/STAGES");

				var orderedPrefabs = stagePrefabs.OrderBy (val => val.name);
				foreach (GameObject prefab in orderedPrefabs) {
					freeStagePrefabList.Add (prefab);
				}
			}
            return freeStagePrefabList;
        }
    }

	/// <summary>
	/// Before any selection is made, the first pack in stageDataList is used.
	/// </summary>
	public StageData CurrentStageData { get => currentStageData == null ? stageDataList[0] : currentStageData; set => currentStageData = value; }

	public IAPStageData CurrentTrialData { get; set; }

	//メソッド
	//ステージを選択した後に呼ぶやつ

	public void CreateStageObject () {
		if (CurrentStageData.iapStageData.isFreeStage) {
			var clearStageID = HyperCasual.StageSystem.StageScoreManager.Default.MaxClearStageID;
			var currentStageID = clearStageID + 1;

			levelNumberText = GameObject.FindGameObjectWithTag (LEVELTEXT).GetComponent<TextMeshProUGUI> ();
			levelNumberText.text = (clearStageID + 1).ToString ();
			Game game = FindObjectOfType<Game> ();
			// With the defaults 80 and 50, level 80 uses special stage 0. Levels 130 and 180 use
			// entries 1 and 2, wrapped by the special list size. These checks come first, so they
			// override the other lists at those levels.
			if (currentStageID == spStageFirstAppearLevel) {
				game.isSPStage = true;
				Instantiate (specialStageData.stageList[0].stagePrefab);
			} else if (currentStageID > spStageFirstAppearLevel && (currentStageID - spStageFirstAppearLevel) % spStageInterval == 0) {
				game.isSPStage = true;
				Stage spStage = specialStageData.stageList[(currentStageID - spStageFirstAppearLevel) / spStageInterval % specialStageData.stageList.Count];
				Instantiate (spStage.stagePrefab);
			} else if (currentStageID <= CurrentStageData.randomStageList.Count) {
				Instantiate (CurrentStageData.randomStageList[(currentStageID - 1) % CurrentStageData.randomStageList.Count].randomStagePrefab, Vector3.zero, Quaternion.identity);
			} else if (currentStageID - CurrentStageData.randomStageList.Count - 1 < CurrentStageData.stageList.Count) {
				Instantiate (CurrentStageData.stageList[(currentStageID - CurrentStageData.randomStageList.Count - 1) % CurrentStageData.stageList.Count].stagePrefab, Vector3.zero, Quaternion.identity);
			} else {
				Instantiate (CurrentStageData.stageList[SingletonMonoBehaviour<RandomFactory>.Instance.GetRandomNumberForStage (CurrentStageData.stageList.Count)].stagePrefab, Vector3.zero, Quaternion.identity);
			}
		} else {
			levelNumberText = GameObject.FindGameObjectWithTag (LEVELTEXT).GetComponent<TextMeshProUGUI> ();
			// Non-free packs show currentIndex + 1 and wrap past the last stage by modulo.
			levelNumberText.text = (currentIndex + 1).ToString ();
			Instantiate (CurrentStageData.stageList[currentIndex % CurrentStageData.stageList.Count].stagePrefab, Vector3.zero, Quaternion.identity);
		}
	}

	public void SetCurrentStageData (StageData data, int stageID = -1) {
		//引数がヌルだった場合ディフォルトで１番目を選択する
		if (data == null) { return; }

		// A null pack changes nothing, and a negative stageID changes only the pack while keeping
		// currentIndex.
		if (stageID <= -1) {
			CurrentStageData = data;
		} else {
			//ステージを代入する
			CurrentStageData = data;
			//currentIndexにステージ番号を代入する
			currentIndex = stageID;
		}
	}

	//次のステージに進む時に使用するメソッド
	public void ProgressStageNum () {
		if (CurrentStageData.iapStageData.isFreeStage) {
			int nextStageID = HyperCasual.StageSystem.StageScoreManager.Default.MaxClearStageID + 1;

			// Records a success for the level just after the highest cleared one, passing the
			// fixed values 1 and 1.
			HyperCasual.StageSystem.StageScoreManager.Default.Success (nextStageID, 1L, 1);

		}
		currentIndex++;
	}

	//次のレベルを解禁する
	public void UnClockNext () {
		// Progress rises only when the finished index is at or past it. With Progress 3, finishing
		// index 3 makes it 4, while replaying index 1 leaves it at 3.
		if (currentIndex >= CurrentStageData.iapStageData.Progress) {
			if (CurrentStageData.iapStageData.isIapStage || CurrentStageData.iapStageData.isRewardStage) {
				CurrentStageData.iapStageData.Progress++;
			}
		}
	}

	/// <summary>
	/// ContextMenu exposes this in the component's inspector menu; it sets every pack's Progress to
	/// 0.
	/// </summary>
	[ContextMenu ("DeletePlayerPrefsData")]
	public void DeleteStageDataAll () {
		//全データを削除する
		for (int i = 0; i < StageDataList.Count; i++) {
			StageDataList[i].iapStageData.Progress = 0;
		}
	}
}
