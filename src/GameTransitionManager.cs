/*
 * Switches the UI between gameplay, a home menu and a stage-selection panel, all driven by one
 * home/return button. Awake finds the button and both canvas groups by tag and hides the canvases.
 * Start, and every scene load after it, reruns Init, which finds them again, wires the button to
 * OnReturnButtonTappedCallBack and fills the home menu's stage list. currentGameState records
 * which screen is showing. The return callback toggles between Game and Home, while
 * OnGoToSelectStageButtonCallBack moves to SelectStage. While the home menu is up after gameplay,
 * the music is muffled with a low-pass filter and lowered volume.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using TMPro;
using SolroTix;
using UnityEngine.SceneManagement;


public class GameTransitionManager : SingletonMonobehaviour<GameTransitionManager>
{

    [SerializeField] Sprite HomeIcon;
    [SerializeField] Sprite ReturnIcon;

    private CanvasGroup homeMenuCanvas;
    private CanvasGroup selectStageCanvas;

    private GameState currentGameState;

    private Image homeButtonImage;

    private Sprite nextSprite;

    public bool IsAdstage;

    private AudioLowPassFilter lowPassFilter;

    private static string HOME_BUTTON_TAG_NAME = "HomeButton";
    private static string HOME_MENU_CANVAS_TAG_NAME = "HomeMenuCanvas";
    private static string SELECT_STAGE_CANVAS_TAG_NAME = "SelectStageCanvas";


    protected override void Awake()
    {
        // Calls the base class's Start directly as well as Awake, so whatever it does has run
        // before this object's own Start.
        base.Awake();
        base.Start();
        homeButtonImage = GameObject.FindGameObjectWithTag(HOME_BUTTON_TAG_NAME).GetComponent<Image>();
        homeButtonImage.sprite = HomeIcon;
        homeMenuCanvas = GameObject.FindGameObjectWithTag(HOME_MENU_CANVAS_TAG_NAME).GetComponent<CanvasGroup>();
        selectStageCanvas = GameObject.FindGameObjectWithTag(SELECT_STAGE_CANVAS_TAG_NAME).GetComponent<CanvasGroup>();

        // Both canvases start hidden and the button shows the home icon, so the first screen is
        // plain gameplay.
        homeMenuCanvas.Hide();
        selectStageCanvas.Hide();

        IsAdstage = false;

    }


    protected override void Start()
    {
        SetHomeButtonSprite();
        // Init reruns after each scene load, so the button and canvas references point at the
        // newly loaded scene's objects.
        SceneManager.sceneLoaded += SetHomeButtonSprite;
    }




    //gameStateによって帰る先の画面を変える
    public void OnReturnButtonTappedCallBack()
    {
        // Game to Home: the stage list is cleared, the home menu fades in, and the music is
        // filtered and dropped to 0.8 volume.
        if (currentGameState == GameState.Game)
        {
            currentGameState = GameState.Home;
            homeButtonImage.sprite = ReturnIcon;
            var stageDataListManager = selectStageCanvas.GetComponent<StageDataListManager>();
            stageDataListManager.DeleteAll();
            homeMenuCanvas.ShowFade();
            selectStageCanvas.Hide();
            // The filter is cached here so that the Home branch can switch it off on the way back
            // to gameplay.
            lowPassFilter = AudioManager.Instance.backgroundMusic.gameObject.GetComponent<AudioLowPassFilter>();
            lowPassFilter.enabled = true;
            AudioManager.Instance.backgroundMusic.Volume = 0.8f;
        }
        else if (currentGameState == GameState.Home)
        {
            currentGameState = GameState.Game;
            homeButtonImage.sprite = HomeIcon;
            selectStageCanvas.Hide();
            homeMenuCanvas.Hide();
            // This branch can be reached without passing through the Game branch first (for
            // example via SelectStage to Home), so the filter may never have been fetched.
            if (lowPassFilter != null)
            {
                lowPassFilter.enabled = false;
            }
            AudioManager.Instance.backgroundMusic.Volume = 1f;
        }
        else
        {
            // Any other state, such as SelectStage, returns to the home menu without a fade and
            // leaves the audio settings as they were.
            currentGameState = GameState.Home;
            homeButtonImage.sprite = ReturnIcon;
            var stageDataListManager = selectStageCanvas.GetComponent<StageDataListManager>();
            stageDataListManager.DeleteAll();
            selectStageCanvas.Hide();
            homeMenuCanvas.Show();
        }
    }

    public void OnGoToSelectStageButtonCallBack(StageData stageData)
    {
        currentGameState = GameState.SelectStage;
        homeMenuCanvas.Hide();
        var stageDataListManager = selectStageCanvas.GetComponent<StageDataListManager>();
        // The old entries are deleted before Init, so the panel only lists the new stage data
        // instead of adding to the old list.
        stageDataListManager.DeleteAll();
        stageDataListManager.Init(stageData);
        selectStageCanvas.Show();
    }

    /// <summary>
    /// This overload matches the sceneLoaded delegate signature, and the parameterless one serves
    /// Start; both simply run Init.
    /// </summary>
    private void SetHomeButtonSprite(Scene scene, LoadSceneMode mode)
    {
        Init();
    }

    private void SetHomeButtonSprite()
    {
        Init();
    }

    /// <summary>
    /// Each scene must contain objects with all three tags, because GetComponent is called directly
    /// on each FindGameObjectWithTag result.
    /// </summary>
    private void Init()
    {
        var buttonObject = GameObject.FindGameObjectWithTag(HOME_BUTTON_TAG_NAME);
        homeButtonImage = buttonObject.GetComponent<Image>();
        homeButtonImage.sprite = HomeIcon;
        buttonObject.GetComponent<Button>().onClick.AddListener(OnReturnButtonTappedCallBack);
        homeMenuCanvas = GameObject.FindGameObjectWithTag(HOME_MENU_CANVAS_TAG_NAME).GetComponent<CanvasGroup>();
        selectStageCanvas = GameObject.FindGameObjectWithTag(SELECT_STAGE_CANVAS_TAG_NAME).GetComponent<CanvasGroup>();
        var stageListManager = homeMenuCanvas.GetComponent<StageListManager>();
        Debug.Log("Make home gamen");
        // The home menu's list is built from the StageDataList held by the StageObjectFactory
        // singleton.
        stageListManager.Init(SingletonMonobehaviour<StageObjectFactory>.Instance.StageDataList);
    }
}
