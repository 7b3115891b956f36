/*
 * Describes one stage pack and keeps its unlocked-stage count in PlayerPrefs, under a key built
 * from stageName and itemIAPID. Each read goes to PlayerPrefs, and each write is saved
 * immediately.
 */
using System;
using UnityEngine;

/// <summary>
/// A pack's kind and look. Progress (stages unlocked) is kept in PlayerPrefs per pack.
/// </summary>
[Serializable]
public class IAPStageData
{
    private static readonly string PROGRESS_KEY = "StageProgress_";

    public string stageName;
    public UNITY_IAP_ID itemIAPID;
    public bool isFreeStage;
    public bool isIapStage;
    public bool isRewardStage;
    public int requiredRewardTimes;
    public RIBBON ribbonType;

    // 購入済みか（このゲームには購入処理がない）
    public bool IsPurchased { get; set; }

    public int Progress
    {
        get { return PlayerPrefs.GetInt(ProgressKey, 0); }
        set
        {
            PlayerPrefs.SetInt(ProgressKey, value);
            PlayerPrefs.Save();
        }
    }

    private string ProgressKey
    {
        // For example, stageName "Pack" with an enum value named A gives "StageProgress_Pack_A".
        // Renaming either one points to a new key, which reads as 0.
        get { return PROGRESS_KEY + stageName + "_" + itemIAPID; }
    }

    [ContextMenu("DeletePlayerPrefsData")]
    public void DeletePlayerPrefsData()
    {
        PlayerPrefs.DeleteKey(ProgressKey);
    }
}
