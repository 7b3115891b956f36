/*
 * Fills the stage-select screen from a list of stage packs by reusing nodes already in
 * stageSelectNodeList instead of creating new ones. For each pack it takes the node whose iapID
 * matches the pack's itemIAPID, or the first node if none match. It then sets that node's frame,
 * level text, buttons and ribbon according to the pack's kind: free, purchasable, or unlocked by
 * watched rewards. Packs that fall back to the same node overwrite each other's settings in list
 * order.
 */
using System.Collections.Generic;
using HyperCasual;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using HyperCasual.StageSystem;

public class StageListManager : MonoBehaviour {
    [SerializeField] private Sprite newRibbbonSprite = default;
    [SerializeField] private Sprite freeRibbonSprite = default;
    [SerializeField] private Sprite clearedRibbonSprite = default;
    [SerializeField] private Sprite enabledFlame = default;
    [SerializeField] private Sprite disabledFlame = default;
    [SerializeField] List<StageSelectNode> stageSelectNodeList = default;

    private static readonly string LEVEL = "关卡";
    private static readonly string STAGE = "模块";
    private static readonly string CLEAR = "CLEAR ";
    static readonly string BACKGROUND = "Background";
    static readonly string BGPATTERN = "BGPattern";
    static readonly string STAGENAME = "StageName";
    static readonly string LEVELTEXT = "Level";
    static readonly string BUTTON = "Button";
    static readonly string ICON = "Icon";
    static readonly string FLAME = "Flame";
    static readonly string RIBBONTEXT = "Ribbon";

    private void Start () {
    }

    //ステージリスト初期化
    public void Init (List<StageData> stageDataList) {
        foreach (StageData data in stageDataList) {
            StageSelectNode nodePrefab = null;
            foreach (StageSelectNode node in stageSelectNodeList) {
                if (node.iapID == data.iapStageData.itemIAPID) {
                    // There is no break, so if several nodes share an ID, the last one in the list
                    // is used.
                    nodePrefab = node;
                }
            }
            if (nodePrefab == null) {
                nodePrefab = stageSelectNodeList[0];
            }
            nodePrefab.gameObject.SetActive (true);
            Debug.Log ("Make");

            nodePrefab.GetComponent<RectTransform> ().localScale = Vector3.one;

            IAPStageData iapData = data.iapStageData;
            //セレクトボタン以下の構造をすべて代入する。けど今回はフリーステージとデフォルトのステージリストだけだからまたいときだけ。

            //フレームを代入する
            if (iapData.isFreeStage) {
                nodePrefab.flame.sprite = enabledFlame;
                // The free pack shows the highest cleared stage ID, not the next one.
                nodePrefab.levelText.text = LEVEL + StageScoreManager.Default.MaxClearStageID;
            } else { //テキストを代入する
                if (iapData.isIapStage) {
                    if (iapData.IsPurchased) {
                        // Progress is capped at the stage count for display, so Progress 12 in a
                        // 10-stage pack shows CLEAR 10/10.
                        int clearPhase = Mathf.Min (iapData.Progress, data.stageList.Count);
                        nodePrefab.levelText.text = CLEAR + clearPhase + "/" + data.stageList.Count;
                        nodePrefab.flame.sprite = enabledFlame;
                        nodePrefab.purchaseButton.SetActive (false);
                        nodePrefab.playButton.SetActive (true);
                    } else {
                        // Purchased and unpurchased packs both hide purchaseButton and show
                        // playButton; only the frame and text differ.
                        nodePrefab.levelText.text = data.stageList.Count + STAGE;
                        nodePrefab.flame.sprite = disabledFlame;
                        nodePrefab.purchaseButton.SetActive (false);
                        nodePrefab.playButton.SetActive (true);
                    }

                } else if (iapData.isRewardStage) {
                    if (nodePrefab.purchaseButton != null) {
                        nodePrefab.purchaseButton.SetActive (false);
                    }

                    // Reward packs unlock from one shared total of watched rewards, stored as an
                    // encrypted int that defaults to 0.
                    int rewardPhase = HyperCasual.IOUtility.PlayerPrefs.LoadEncryptedInt (PlayerPrefsKeys.KEY_TOTAL_REWARD_WATCHED, 0);

                    // With requiredRewardTimes 5, a total of 5 or more shows progress with the
                    // enabled frame. A total of 4 shows the stage count with the disabled frame.
                    if (rewardPhase >= iapData.requiredRewardTimes) {
                        int clearPhase = Mathf.Min (iapData.Progress, data.stageList.Count);
                        nodePrefab.levelText.text = CLEAR + clearPhase + "/" + data.stageList.Count;
                        nodePrefab.flame.sprite = enabledFlame;
                        if (nodePrefab.rewardButton != null) {
                            nodePrefab.rewardButton.SetActive (false);
                        }
                        nodePrefab.playButton.SetActive (true);

                    } else {
                        nodePrefab.levelText.text = data.stageList.Count + STAGE;
                        nodePrefab.flame.sprite = disabledFlame;
                        if (nodePrefab.rewardButton != null) {
                            nodePrefab.rewardButton.SetActive (false);
                        }
                        nodePrefab.playButton.SetActive (true);
                    }
                }
            }

            switch (iapData.ribbonType) {
                // None is given the same sprite as New.
                case RIBBON.None:
                    nodePrefab.ribbon.sprite = newRibbbonSprite;
                    break;
                case RIBBON.Free:
                    nodePrefab.ribbon.sprite = freeRibbonSprite;
                    break;
                case RIBBON.New:
                    nodePrefab.ribbon.sprite = newRibbbonSprite;
                    break;
            }

            if (iapData.isIapStage) {
                // Checked after the switch, so a fully cleared IAP pack shows the cleared ribbon
                // whatever its ribbonType; reward packs keep their type's ribbon.
                if (iapData.Progress >= data.stageList.Count) {
                    //全てクリアしてる時
                    nodePrefab.ribbon.sprite = clearedRibbonSprite;
                }
            }
        }
    }

    private void Update () {
    }
}
