using SolroTix;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A stage node of a pack's list: plays that stage.
/// </summary>
public class PlayPurchaseStage : MonoBehaviour
{
    public StageData Data { get; set; }
    public int Index { get; set; }

    public void SetStageData()
    {
        SingletonMonobehaviour<StageObjectFactory>.Instance.SetCurrentStageData(Data, Index);
        SceneManager.LoadScene("Main");
    }
}
