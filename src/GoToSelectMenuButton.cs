/*
 * Button handler that opens stage selection for its StageData, then hands its ad-stage flag to
 * GameTransitionManager.
 */
using UnityEngine;
using SolroTix;

public class GoToSelectMenuButton : MonoBehaviour
{
    public StageData stageData;
    public bool IsAdStage;

    public void OnTapped()
    {
        SingletonMonobehaviour<GameTransitionManager>.Instance.OnGoToSelectStageButtonCallBack(stageData);
        SingletonMonobehaviour<GameTransitionManager>.Instance.IsAdstage = IsAdStage;
    }
}
