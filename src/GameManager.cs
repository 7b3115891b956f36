/*
 * Runs a menu-based flow within one scene. Start builds the level buttons and shows the main menu,
 * and StartGame creates or resumes a stage prefab and switches to the play canvas. GameClear stops
 * the stage, turns the clear light and records the result. stageObject, currentId and StageManager
 * carry the running stage between these calls, and ClearToMainMenu reloads the Main scene.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    [SerializeField]
    private Transform clearLightTransform;

    [SerializeField]
    private CanvasGroup clearCanvas;

    [SerializeField]
    private CanvasGroup mainMenuCanvas;

    [SerializeField]
    private CanvasGroup gamePlayCanvas;

    [SerializeField]
    private GameObject clearEffect;

    [SerializeField]
    private ParticleSystem particleSystem;

    [SerializeField]
    private ParticleSystem stageClearParticle;

    private HyperCasual.StageSystem.StageScoreManager stageScoreManager;

    [SerializeField]
    private GameObject levelButtonPrefab;
    [SerializeField]
    private StageData stageData;

    // コピーする親オブジェクト
    [SerializeField]
    Transform content;

    private int currentId;
    public _StageManager StageManager { get; set; }

    private static readonly Vector3 startLightRot = new Vector3(109.47f,148f,107f);
    private static readonly Vector3 endLightRot = new Vector3(218.756f,127.474f,97.01099f);

    private GameObject stageObject;

    private void Awake()
    {
        stageScoreManager = HyperCasual.StageSystem.StageScoreManager.Default;
    }

    private void Start()
    {
        // Content下にレベルを表示するためのボタンプレファブを生成する
        for (int i = 0; i < stageData.stageList.Count && stageScoreManager.MaxClearStageID >= (i - 1); i++)
        {
            // 生成
            var button = Instantiate(levelButtonPrefab);
            // The loop stops one stage past the highest cleared ID. Example: with MaxClearStageID
            // 0, i = 0 and i = 1 pass (i - 1 is -1, then 0) and i = 2 fails, so two buttons
            // appear, capped by the stage list length.
            var levelButton = button.GetComponent<LevelButton>();
            levelButton.gameManager = this;
            button.transform.parent = content;
            levelButton.ID = i;
            levelButton.Initialize();
            particleSystem.Stop();
            stageClearParticle.Stop();
        }
        clearCanvas.Hide();
        gamePlayCanvas.Hide();
        mainMenuCanvas.Show();
        clearLightTransform.gameObject.SetActive(false);
        clearEffect.SetActive(false);
        stageClearParticle.gameObject.SetActive(false);

    }

    /// <summary>
    /// ゲームスタートさせます。
    /// </summary>
    /// <param name="id"></param>
    public void StartGame(int id)
    {
        Debug.Log(id);
        Debug.Log(currentId);
        stageClearParticle.Stop();

        // With the same ID and a live stage, only the canvases switch back to play. Otherwise the
        // previous instance is destroyed and stageList[id] is instantiated at the origin, so id
        // must be a valid index. StartGame(2) called twice keeps one stage 2 instance, yet
        // StartStage(2) runs both times.
        if (stageObject != null && currentId == id)
        {
            Debug.Log("ステージ番号同じなので再開");
            mainMenuCanvas.Hide();
            clearCanvas.Hide();
            gamePlayCanvas.Show();
        }
        else
        {
            Debug.Log("ステージ番号違うので削除");
            Destroy(stageObject);
            stageObject = Instantiate(stageData.stageList[id].stagePrefab, Vector3.zero, Quaternion.identity);
            StageManager = stageObject.GetComponentInChildren<_StageManager>();
        }

        // stageObjectが生成されたら、IDを保存してスコアマネージャーでスタートする。
        if (stageObject != null)
        {
            currentId = id;
            stageScoreManager.StartStage(id);
        }

        mainMenuCanvas.Hide();
        clearCanvas.Hide();
        gamePlayCanvas.Show();
        // Assigned on every call, so a newly instantiated stage also receives the shared particle.
        StageManager.particleSystem = particleSystem;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// ゲームクリアです。
    /// </summary>
    public void GameClear()
    {
        clearLightTransform.gameObject.SetActive(true);
        clearLightTransform.rotation = Quaternion.Euler(startLightRot);
        var upVec = clearLightTransform.up;
        // upVec is read once, before the tween, so the light turns about a fixed axis. Rotate is
        // relative, so each tween update adds the current tweened value, from 0 toward -13, to the
        // rotation already applied.
        DOTween.To(() => 0f, num => clearLightTransform.Rotate(upVec, num), -13f, 0.6f);
        StageManager.playing = false;
        StageManager.cleared = true;
        gamePlayCanvas.Hide();
        clearCanvas.Show();
        clearEffect.SetActive(true);
        Debug.Log("Clear:" + currentId.ToString());
        stageScoreManager.Success(currentId, 1, 1);
        StageManager.playing = false;
    }

    public void ClearToMainMenu()
    {
        // Reloading the scene discards stageObject and every canvas state, and the next load runs
        // Start again from scratch.
        SceneManager.LoadScene("Main");
        SdkSystem.Instance.ShowBanner("1");
    }

    public void SuggestReward()
    {

    }

    /// <summary>
    /// ゲーム画面を終了してメインメニューに戻る。
    /// </summary>
    public void GameToMainMenu()
    {
        gamePlayCanvas.Hide();
        mainMenuCanvas.Show();
        clearCanvas.Hide();
    }
    public void HideGameCanvas()
    {
        gamePlayCanvas.Hide();
    }
}
