/*
 * Fills a scroll list with one node per stage of a pack and sets each node's lock state from the
 * pack's progress. Init sets the title from the pack name, then instantiates a node for each
 * stage. Each node gets the pack and index through PlayPurchaseStage, its button wired to
 * SetStageData, and the stage's background and cleared icon. DeleteAll removes the built nodes but
 * keeps the content's first child.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StageDataListManager : MonoBehaviour {
	[SerializeField] Transform contentTransform = default;
	[SerializeField] TextMeshProUGUI titlePro = default;
	[SerializeField] GameObject stageNodePrefab = default;

	[SerializeField] Sprite onBgSprite = default;
	[SerializeField] Sprite offBgSprite = default;

	Image background;
	Image effectBg;
	Image iconBg;
	Button selectButton;

	PlayPurchaseStage playButton;

	static readonly string EFFECT_BG_NAME = "Background";
	static readonly string ICON = "Icon";

	private void Start () {
	}

	public void Init (StageData data) {
		string name = string.Empty;

		// Stage names other than the five listed leave the title empty.
		switch (data.iapStageData.stageName) {
			case "FOODS":
				name = "美味食物";
				break;
			case "SWEET TREATS":
				name = "诱人甜品";
				break;
			case "CUTE ANIMALS":
				name = "萌系宠物";
				break;
			case "COOL ANIMALS":
				name = "酷炫宠物";
				break;
			case "FUNNY ANIMALS":
				name = "趣味爆棚";
				break;
		}
		titlePro.text = name;

		for (int i = 0; i < data.stageList.Count; i++) {
			//NodeのPrefab化
			GameObject parentObj = Instantiate (stageNodePrefab);
			parentObj.gameObject.SetActive (true);
			// Assigning parent this way keeps the world transform, so the scale is reset to one
			// afterwards.
			parentObj.transform.parent = contentTransform;
			parentObj.GetComponent<RectTransform> ().localScale = Vector3.one;

			//Stageデータを流し込む。
			background = parentObj.GetComponent<Image> ();
			selectButton = parentObj.GetComponent<Button> ();
			playButton = parentObj.GetComponent<PlayPurchaseStage> ();
			playButton.Data = data;
			playButton.Index = i;
			selectButton.onClick.AddListener (playButton.SetStageData);
			effectBg = parentObj.transform.Find (EFFECT_BG_NAME).gameObject.GetComponent<Image> ();
			iconBg = parentObj.transform.Find (ICON).gameObject.GetComponent<Image> ();

			background.sprite = data.stageList[i].backGroundSprite;
			iconBg.sprite = data.stageList[i].clearedIcon;

			//プレイしたことがあるかどうか確認する。
			if (i < data.iapStageData.Progress) {
				//プレイリストになる。
				selectButton.enabled = true;
				effectBg.sprite = onBgSprite;
			} else if (i == data.iapStageData.Progress) {
				//プレイリストになる。
				selectButton.enabled = true;
				effectBg.sprite = offBgSprite;
			} else {
				selectButton.enabled = false;
				effectBg.sprite = offBgSprite;
				iconBg.color = Color.black;
			}
		}
	}

	public void DeleteAll () {
		// Starting at 1 keeps child 0. Destroy takes effect after the frame, so childCount does
		// not shrink during the loop.
		for (int i = 1; i < contentTransform.childCount; i++) {
			Destroy (contentTransform.GetChild (i).gameObject);
		}
	}
}
