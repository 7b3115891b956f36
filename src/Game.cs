/*
 * Runs one play of a stage scene. Awake shows the loading canvas and fetches two sibling
 * components, then Start creates the stage through StageObjectFactory and hides the tutorial,
 * reward and clear canvases. StartGame opens play and hooks the ready particle to the stage
 * manager. GameClear stops play, plays the clear effects, saves the random state, advances the
 * factory's stage number and shows either the special or the normal clear canvas. ClearToMainMenu
 * reloads the Main scene; on an ad-gated stage it needs AdManagerASC.succeedClock to be set, and
 * ShowAdsCall then polls the ad manager's static flags across the reload.
 */
using UniRx;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SolroTix;
using DG.Tweening;
using TMPro;
using UnityEngine.SceneManagement;

/// <summary>
/// Inspector fields hold the scene's canvases, particles and sprites. The stage itself is reached
/// through StageManager, a settable property that this class reads but never assigns.
/// </summary>
public class Game : MonoBehaviour
{

    [SerializeField]
    public StageColorData stageColorData;
    [SerializeField]
    public StageColorData stageColorData2;

    [SerializeField]
    private StageData stageDataForA;
    [SerializeField]
    private StageData stageDataForB;
    [SerializeField]
    private StageData stageData;

    [SerializeField, Header("がっちゃんこ位置にはまったときのパーティクル")]
    private ParticleSystem readyParticle;

    [SerializeField, Header("くっついたときの変身あにめ")]
    private ParticleSystem fusionParticle;

    [SerializeField, Header("ゲーム開始時に表示するCanvas")]
    private CanvasGroup gameStartCanvas;

    [SerializeField, Header("操作方法を示す矢印")]
    private CanvasGroup gacchankoTutorialCanvas;

    [SerializeField, Header("\u0008リワード広告表示用キャンバス")]
    private CanvasGroup rewardSuggestCanvas;

    [SerializeField]
    private SkipButtonAnimation skipButtonAnim;

    [SerializeField, Header("ロードキュアンバス")]
    private CanvasGroup LoadingCanvas;

    [SerializeField, Header("ゲームクリアしたときのキャンバス")]
    private CanvasGroup clearCanvas;

    [SerializeField, Header("スペシャルステージクリアで表示するキャンバス")]
    private CanvasGroup spStageClearCanvas;

    [SerializeField, Header("\u0008スペシャルステージでやる七色の背景")]
    private GameObject spStageBackground;

    [SerializeField, Header("AB")]
    private GameObject awaiBackGround;

    [SerializeField, Header("クリアーしたときに当てる照明")]
    private Transform clearLightTransform;

    [SerializeField, Header("がっちゃんこしたときに表示するパーティクル")]
    private ParticleSystem gacchankoParticle;

    [SerializeField, Header("ステージをクリアしたときに表示するパーティクル")]
    private ParticleSystem stageClearParticle;

    [SerializeField, Header("ステージをクリアしたときに表示する板ポリ")]
    private GameObject stageClearBackGround;

    [SerializeField]
    private GameObject whiteoutPolygon;

    [SerializeField, Header("現在のステージ番号を表示するテキスト")]
    private TextMeshProUGUI levelNumberText;

    /// <summary>
    /// The ad sprite goes onto the clear button when GameClear finds an ad-gated stage;
    /// OriginSprite is the default put back in every other case.
    /// </summary>
    [SerializeField]
    Sprite adSprite;
    [SerializeField]
    Sprite OriginSprite;
    public AutoGacchanko autoGacchanko { get; set; }

    /// <summary>
    /// Chooses which canvas GameClear shows. When true it shows the special-stage canvas; when
    /// false it shows the normal clear canvas, with its sprite choice and native ad.
    /// </summary>
    public bool isSPStage = false;

    /// <summary>
    /// Emits once, at the end of Init, after the stage object has been created and the overlays
    /// hidden.
    /// </summary>
    Subject<Unit> gameStartEvent = new Subject<Unit>();

    private int currentId;

    public _StageManager StageManager { get; set; }

    private HyperCasual.StageSystem.StageScoreManager stageScoreManager;

    // ランダムに選ぶ数
    private int randomStageSelectNum;

    private HamonAnimManager gameClearHamonManager;

    public bool AutoGacchankoMode { get; set; }

    private bool playing;

    [SerializeField]
    private GameObject mainCamera;

    [SerializeField]
    private GameObject upAngleCamera;

    private static readonly Vector3 startLightRot = new Vector3(109.47f, 148f, 107f);
    private static readonly Vector3 endLightRot = new Vector3(218.756f, 127.474f, 97.01099f);
    private static readonly string LAST_RANDOM_STAGE_NUM_KEY = "lastRandomNum";
    /// <summary>
    /// Runs before Start, so the loading canvas stays up until Init hides it. Both components must
    /// sit on this same GameObject, since GameClear and StartAutoGacchanko use them with no null
    /// check.
    /// </summary>
    private void Awake()
    {
        LoadingCanvas.Show();

        autoGacchanko = this.gameObject.GetComponent<AutoGacchanko>();
        gameClearHamonManager = this.gameObject.GetComponent<HamonAnimManager>();
    }
    private void Start()
    {
        Init();
    }
    /// <summary>
    /// Init sets this back to true on every start, whatever the Inspector holds.
    /// </summary>
    public bool ABTest = true;
    [SerializeField]
    private UnityEngine.UI.Image nextBtn;
    /// <summary>
    /// Called once, from Start. The stage object is created before the particle is handed to
    /// StageManager, and gameStartEvent fires last, so a listener sees the scene already reset.
    /// </summary>
    private void Init()
    {
        AutoGacchankoMode = false;

        LoadingCanvas.Hide();

        stageClearParticle.gameObject.SetActive(false);

        ABTest = true;

        stageScoreManager = HyperCasual.StageSystem.StageScoreManager.Default;
        playing = false;
        SolroTix.SingletonMonobehaviour<StageObjectFactory>.Instance.CreateStageObject();

        HideTutorialCanvas();

        // リワード広告表示キャンバスのボタンにメソッドを追加する
        rewardSuggestCanvas.transform.GetChild(0).GetComponent<UnityEngine.UI.Button>().onClick.AddListener(onRewardButtonClickCallBack);

        // Every result overlay starts hidden. The gacchanko particle object is deactivated here
        // and then passed to StageManager below, so the stage manager holds it.
        gacchankoParticle.gameObject.SetActive(false);
        clearCanvas.Hide();
        gacchankoTutorialCanvas.Hide();
        rewardSuggestCanvas.Hide();
        spStageClearCanvas.Hide();
        // Throws a NullReferenceException if StageManager has not been assigned by the time Start
        // runs.
        StageManager.particleSystem = gacchankoParticle;
        gameStartEvent.OnNext(Unit.Default);
        SdkSystem.Instance.ShowBanner("1");
    }

    /// <summary>
    /// Each call adds PlayGacchankoReadyParticle to onGacchankoReady again, so when the event fires
    /// the handler runs once for every StartGame call made in this scene.
    /// </summary>
    public void StartGame()
    {
        gameStartCanvas.Hide();
        gacchankoParticle.Stop();
        // リワード広告表示キャンバス非表示
        rewardSuggestCanvas.Hide();
        ShowTutorialCanvas();
        stageScoreManager.StartStage(currentId);
        StageManager.onGacchankoReady.AddListener(PlayGacchankoReadyParticle);
    }

    /// <summary>
    /// がっちゃんこ成功を知らせるパーティクルを再生する
    /// </summary>
    public void PlayGacchankoReadyParticle()
    {
        // The particle moves to the moving piece first, so the burst appears where the piece
        // snapped in, not where the particle last played.
        readyParticle.transform.position = StageManager.MoveObject.transform.position;
        readyParticle.Play();
    }

    /// <summary>
    /// 合体と変身のパーティクルを再生して合体する合図を送る
    /// </summary>
    public void PlayFusionParticle()
    {
        fusionParticle.Play();
    }

    /// <summary>
    /// ProgressStageNum is called only after the clear-button sprite is chosen. That way the sprite
    /// test below sees CurrentIndex as it was before that call.
    /// </summary>
    public void GameClear()
    {

        HideTutorialCanvas();
        AutoGacchankoMode = false;
        rewardSuggestCanvas.Hide();
        whiteoutPolygon.SetActive(true);
        // ゲームクリア演出
        StartCoroutine(gameClearHamonManager.PlayGameClearHamonAnim());

        // パーティクルをゲームクリア演出の生成するようにします
        stageClearParticle.gameObject.SetActive(true);
        stageClearParticle.Play();
        // クリアしたのでプレイを終了
        StageManager.playing = false;
        StageManager.cleared = true;

        AdManagerASC.Instance.ShowInters();

        // 乱数を保存します
        HyperCasual.SingletonMonoBehaviour<RandomFactory>.Instance.SaveRandomNum();

        // 課金ステージだったら（というかすぺーしゃるステージだったら）別の画面を表示します
        if (isSPStage)
        {
            spStageClearCanvas.ShowFade();
        }
        else
        {
            Debug.Log("CurrentIndex" + SingletonMonobehaviour<StageObjectFactory>.Instance.CurrentIndex + "bestScore" + SingletonMonobehaviour<StageObjectFactory>.Instance.CurrentStageData.iapStageData.Progress + "==========================================================================");

            // Example: with 10 stages and CurrentIndex 3, the ad sprite is used when Progress is 0
            // or exactly 3, and OriginSprite for any other Progress. A non-ad stage, or a
            // CurrentIndex at or past the list count, gets OriginSprite. ClearToMainMenu repeats
            // this test against CurrentIndex - 1.
            if (SolroTix.SingletonMonobehaviour<GameTransitionManager>.Instance.IsAdstage && SolroTix.SingletonMonobehaviour<StageObjectFactory>.Instance.CurrentIndex < SingletonMonobehaviour<StageObjectFactory>.Instance.CurrentStageData.stageList.Count)
            {
                if (SolroTix.SingletonMonobehaviour<StageObjectFactory>.Instance.CurrentStageData.iapStageData.Progress == 0 ||
                        SolroTix.SingletonMonobehaviour<StageObjectFactory>.Instance.CurrentStageData.iapStageData.Progress == SolroTix.SingletonMonobehaviour<StageObjectFactory>.Instance.CurrentIndex)
                {
                    // GetComponentInChildren returns the first Button in the clear canvas
                    // hierarchy, so the button whose sprite changes must be that first one.
                    clearCanvas.transform.GetComponentInChildren<Button>().transform.GetComponent<UnityEngine.UI.Image>().sprite = adSprite;
                }
                else
                {
                    clearCanvas.transform.GetComponentInChildren<Button>().transform.GetComponent<UnityEngine.UI.Image>().sprite = OriginSprite;
                }

            }
            else
            {
                clearCanvas.transform.GetComponentInChildren<Button>().transform.GetComponent<UnityEngine.UI.Image>().sprite = OriginSprite;
            }


            clearCanvas.ShowFade();
            // For two specific channel names the banner is hidden and a large native ad is shown
            // while the clear canvas is up. ClearToMainMenu hides that native ad again for the
            // same two names.
            if (SdkSystem.Instance.getChannelName() == "1007" || SdkSystem.Instance.getChannelName() == "1005")
            {
                MarReceive.Instance.HideBanner();
                MarReceive.Instance.showBigNative();
            }
        }
        Debug.Log("Clear:" + currentId.ToString());

        SingletonMonobehaviour<StageObjectFactory>.Instance.ProgressStageNum();
        rewardSuggestCanvas.Hide();

        // Play stays stopped after the clear, and cleared stays true.
        StageManager.playing = false;

    }

    /// <summary>
    /// クリアするときに白い大きな板ポリをフェードインでだす。
    /// </summary>
    private void FadeInWHiteOutPolygon()
    {
        whiteoutPolygon.SetActive(true);
        // Renderer.materials gives this renderer its own material instances, and only the first
        // one is faded. Alpha rises to 1 over 0.5 s, then the clear background is switched on
        // while the polygon is opaque, then alpha falls back to 0 over another 0.5 s.
        Material material = whiteoutPolygon.GetComponent<Renderer>().materials[0];
        DOTween.ToAlpha(() => material.GetColor("_Color"), x => material.SetColor("_Color", x), 1f, 0.5f).OnComplete(() =>
        {
            stageClearBackGround.SetActive(true);
            DOTween.ToAlpha(() => material.GetColor("_Color"), x => material.SetColor("_Color", x), 0f, 0.5f);
        });

    }

    /// <summary>
    /// ゲームクリアのキャンバスを非表示にしてゲームスタートの表示にします。
    /// </summary>
    public void ClearToMainMenu()
    {
        // Closes the native ad that GameClear opened for the same channel names.
        if (SdkSystem.Instance.getChannelName() == "1007"|| SdkSystem.Instance.getChannelName() == "1005")
        {
            MarReceive.Instance.hideBigNative();
        }
        // The index is read as CurrentIndex - 1 here, while GameClear read CurrentIndex before
        // calling ProgressStageNum. On an ad-gated stage where Progress is 0 or equals that index,
        // leaving needs succeedClock; every other case reloads Main at once.
        if (SolroTix.SingletonMonobehaviour<GameTransitionManager>.Instance.IsAdstage && SolroTix.SingletonMonobehaviour<StageObjectFactory>.Instance.CurrentIndex - 1 < SingletonMonobehaviour<StageObjectFactory>.Instance.CurrentStageData.stageList.Count)
        {
            if (SolroTix.SingletonMonobehaviour<StageObjectFactory>.Instance.CurrentStageData.iapStageData.Progress == 0 ||
                    SolroTix.SingletonMonobehaviour<StageObjectFactory>.Instance.CurrentStageData.iapStageData.Progress == SolroTix.SingletonMonobehaviour<StageObjectFactory>.Instance.CurrentIndex-1)
            {
                // SceneManager.LoadScene takes effect at the end of the frame, so the lines after
                // it still run. SucceedContinueGameCall is cleared before polling starts, so a
                // leftover true cannot set off a second reload in ShowAdsCall.
                if (AdManagerASC.Instance.succeedClock)
                {
                    SceneManager.LoadScene("Main");
                    SdkSystem.Instance.ShowBanner("1");
                    SingletonMonobehaviour<StageObjectFactory>.Instance.UnClockNext();
                    AdManagerASC.SucceedContinueGameCall = false;
                    // This object goes with the scene load, so the polling runs on the factory,
                    // which stays.
                    SingletonMonobehaviour<StageObjectFactory>.Instance.StartCoroutine(ShowAdsCall());
                }
                else
                {
                    // The clear button's first child serves as the tip, so the button needs at
                    // least one child.
                    GameObject tip = clearCanvas.transform.GetComponentInChildren<Button>().transform.GetChild(0).gameObject;
                    StartCoroutine(NoAdTip(tip));
                }
                Debug.Log("CurrentIndex" + SingletonMonobehaviour<StageObjectFactory>.Instance.CurrentIndex + " 看了广告---------------------------------------------------------------------");


            }
            else
            {
                SceneManager.LoadScene("Main");
                SdkSystem.Instance.ShowBanner("1");
            }
        }
        else
        {
            SceneManager.LoadScene("Main");
            SdkSystem.Instance.ShowBanner("1");
        }
    }
    /// <summary>
    /// A second tap within 2 seconds starts another copy of this coroutine, and the first copy to
    /// finish hides the tip for both.
    /// </summary>
    IEnumerator NoAdTip(GameObject tip)
    {
        
        tip.SetActive(true);
        yield return new WaitForSeconds(2f);
        tip.SetActive(false);
    }
    /// <summary>
    /// Polls three static AdManagerASC flags once per frame and resets the one it sees before
    /// breaking, so the next poll starts clean. SucceedAddCountCall is checked first and wins if it
    /// is raised in the same frame as a continue flag. The loop never ends if no flag is ever
    /// raised.
    /// </summary>
    IEnumerator ShowAdsCall()
    {
        while (true)
        {
            if (AdManagerASC.SucceedAddCountCall)
            {
                AdManagerASC.SucceedAddCountCall = false;
                break;
            }
            else
            {
                
                if (AdManagerASC.SucceedContinueGameCall)
                {
                    // Does the same reload, banner and unlock as the direct success path in
                    // ClearToMainMenu.
                    SceneManager.LoadScene("Main");
                    SdkSystem.Instance.ShowBanner("1");
                    SingletonMonobehaviour<StageObjectFactory>.Instance.UnClockNext();
                    AdManagerASC.SucceedContinueGameCall = false;
                    break;
                }
            }
            if (AdManagerASC.FauilContinueGameCall)
            {
                AdManagerASC.FauilContinueGameCall = false;
                break;
            }
            yield return null;
        }
    }

    #region ガチャんこキャンバス表示

    /// <summary>
    /// ガチャんこ表示キャンバスを表示する
    /// </summary>
    public void ShowGacchankoCanvas()
    {
    }

    #endregion ガチャんこキャンバス表示

    #region チュートリアルキャンバス表示

    /// <summary>
    /// チュートリアルキャンバスを表示する
    /// </summary>
    public void ShowTutorialCanvas()
    {
        // The canvas shows only when the stage asks for it. Init and GameClear both hide it again
        // through HideTutorialCanvas.
        if (StageManager.DisplayGacchankoTutorial)
        {
            gacchankoTutorialCanvas.Show();
        }
    }

    /// <summary>
    /// チュートリアルキャンバスを非表示にする
    /// </summary>
    public void HideTutorialCanvas()
    {
        // 既に表示されていない場合は処理を行わない
        if (!Mathf.Approximately(0f, gacchankoTutorialCanvas.alpha))
        {
            gacchankoTutorialCanvas.HideFade();
        }
    }

    #endregion チュートリアルキャンバス表示

    #region リワードキャンバス関連

    /// <summary>
    /// リワード広告を提案する
    /// </summary>
    public void SuggestReward()
    {
    }

    /// <summary>
    /// リワードボタンクリック時
    /// </summary>
    private void onRewardButtonClickCallBack()
    {

    }

    #endregion リワードキャンバス関連

    /// <summary>
    /// 自動でがっちゃんこさせる
    /// </summary>
    public void StartAutoGacchanko()
    {
        // The flag is set before StageManager goes to the AutoGacchanko component fetched in
        // Awake. GameClear resets the flag to false.
        AutoGacchankoMode = true;
        autoGacchanko.StartAutoGacchanko(StageManager);
    }
}
