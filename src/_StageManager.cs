/*
 * Runs one stage in which the upper objects, taken in order from the parent's "Up" children, are
 * matched one by one against a shared lower object, the parent's "Low" child. Awake gathers these
 * objects, emission controllers and colors and registers itself with Game. Start lays out
 * positions and wires its events to Game, the auto-swipe helper, the input manager and the answer
 * display. After each rotation OnRotatingFinish calls CheckGacchankoReady, which compares the
 * moved transform with the current answer's angles and lights the blocks as ready or not ready.
 * currentNum selects the active entry in both upObjects and answersList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using HyperCasual;
using HyperCasual.Vibration;
using SolroTix;
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(StageColorManager))]
public class _StageManager : MonoBehaviour
{

    [Header("正解したとき、ライトを明るくするか")]
    public bool useBlightenLight = false;

    [Header("正解したとき、特定の角度まで回転させるか。")]
    public bool isFinishRotWillFixed = false;

    /// <summary>
    /// Within this class, CheckGacchankoReady raises the ready and not-ready events and Update
    /// raises the reward suggestion. onTutorialEnd, onGameClear, onRotFinish and the coroutine
    /// start and end events are not invoked here; Start only adds listeners to them.
    /// </summary>
    public SolroTix.MyUnityEvent onGacchankoReady = new SolroTix.MyUnityEvent();
    public SolroTix.MyUnityEvent onTutorialEnd = new SolroTix.MyUnityEvent();
    public SolroTix.MyUnityEvent onGacchankoNOTReady = new SolroTix.MyUnityEvent();
    public SolroTix.MyUnityEvent onGacchankoCoroutineStart = new SolroTix.MyUnityEvent();
    public SolroTix.MyUnityEvent onGameClear = new SolroTix.MyUnityEvent();
    public SolroTix.MyUnityEvent onRewardSuggestTimePassed = new SolroTix.MyUnityEvent();
    public SolroTix.MyUnityEvent onRotFinish = new SolroTix.MyUnityEvent();
    public SolroTix.MyUnityEvent onGacchankoCoroutineEnd = new SolroTix.MyUnityEvent();

    // 初期化でキャメラとステージモデルの位置・角度を指定したい場合に使う
    [SerializeField] private Transform extraCameraTrs;
    [SerializeField] private float extraCameraFOV;
    [SerializeField] private Transform rotationParentTransform;
    [SerializeField, Header("完成形のゲームオブジェクト(Opption)")]
    private GameObject finishObject;
    [SerializeField, Header("オブジェクトの回転中心を、モデルの中心に一致するか")]
    private bool //オブジェクトの回転中心を、モデルの中心に一致するか。
        useModelColliderCenterAsRotateCenter;
    /// <summary>
    /// Chooses which side moves: false makes Low the moveObject in Awake, and the flag also picks
    /// the starting layout in Start and the reparenting target in OnRotatingFinish.
    /// </summary>
    [SerializeField]
    private bool upObjectWillMove;
    [SerializeField]
    private AnswerImageDisplay answerImageDisplay;
    [SerializeField]
    private List<Answer> answersList = null;

    public GameObject FinishObject
    {
        get { return finishObject; }
    }
    public Transform RotationParentTransform
    {
        get { return rotationParentTransform; }
    }

    /// <summary>
    /// Name of the sibling that holds the lower object, looked up under this object's parent in
    /// Awake and in the editor helpers.
    /// </summary>
    private static readonly string LOW = "Low";

    [SerializeField]
    protected float rotAnglePerOneDrag = 30f;

    public GameObject[] upObjects;
    /// <summary>
    /// Degrees in a full turn. Because it is an int, Get360Random uses the integer Random.Range,
    /// whose upper bound is exclusive.
    /// </summary>
    private const int TWOPI = 360;

    [SerializeField, FormerlySerializedAs("MoveObject")]
    private GameObject moveObject;
    private GameObject lowObjectParent;

    [SerializeField, Header("がっちゃんこのチュートリアルを表示するかどうか。")]
    public bool DisplayGacchankoTutorial;
    public GameObject LowObjectParent
    {
        get { return lowObjectParent; }
        set { lowObjectParent = value; }
    }
    public GameObject MoveObject
    {
        get { return moveObject; }
        set { moveObject = value; }
    }
    public GameObject CurrentUpObject { get; set; }

    private Transform stageTransform;
    private bool throwBool = false;
    /// <summary>
    /// Tolerance in degrees: CheckGacchankoReady accepts a rotation within 40 degrees of any answer
    /// angle.
    /// </summary>
    private float angle = 40f;
    public bool playing = true;
    public ParticleSystem particleSystem;
    private Game game;

    /// <summary>
    /// Index of the current step into upObjects and answersList. The getters that read currentNum -
    /// 1 need it to be at least 1.
    /// </summary>
    int currentNum;
    public int CurrentNum
    {
        get { return currentNum; }
        set { currentNum = value; }
    }

    Quaternion targetQuaternion;
    public Quaternion TargetQuaternion
    {
        get { return targetQuaternion; }
    }

    public bool Rotating { get; set; }
    public bool cleared = false;
    public Coroutine Coroutine
    {
        get; set;
    }

    private int stageID = 0;
    /// <summary>
    /// Default layout heights. With upObjectWillMove the up objects start at lowPos (y 1.9) and Low
    /// starts at upPos (y -4.8); otherwise the reverse. InvPos overwrites both.
    /// </summary>
    Vector3 upPos = new Vector3(0, -4.8f, 0);
    Vector3 lowPos = new Vector3(0, 1.9f, 0);
    Vector3 firstCamPos;
    Vector3 firstObjectPos;
    public Vector3 FirstObjectPos
    {
        get { return firstObjectPos; }
    }

    public float upHeight
    {
        get;
        set;
    }

    private StageColorManager stageColorManager;

    public EmissionController[] upEmitCtrls;
    public EmissionController lowEmitCtrl;

    private ObjectRotate objectRotate;
    public StageAnimation appliedStageAnimation;

    private float stagePlayTimer;   // ステージをプレイしていた時間

    // 縦回転や横回転ではない、ポンポン回る回転をするステージモデル
    public GameObject HamonGameObject { get; set; }

    private AutoGacchanko autoGacchanko;

    // ステージに移行して、自分たちが用意した、オートがっちゃんこの機能を使うか。
    public CameraMode camMode;

    [SerializeField] private bool useCustomCam = false;
    [SerializeField] private Transform customCumTrs;

    // チュートリアル
    private TutorialManager tutorialManager;

    /// <summary>
    /// Expects a Game in the scene and children named "Low" and "Up" under this object's parent.
    /// upObjects must be filled before the emission-controller loop and SetBlockColors read it.
    /// </summary>
    protected void Awake()
    {
        game = FindObjectOfType<Game>();

        autoGacchanko = game.autoGacchanko;

        stageColorManager = gameObject.GetComponent<StageColorManager>();

        objectRotate = FindObjectOfType<ObjectRotate>();

        lowObjectParent = transform.parent.Find(LOW).gameObject;

        // The override is applied to the main camera before Start records firstCamPos, so the
        // recorded camera start already includes it.
        if (extraCameraTrs != null)
        {
            Camera.main.transform.position = extraCameraTrs.position;
            Camera.main.transform.rotation = extraCameraTrs.rotation;
            Camera.main.fieldOfView = extraCameraFOV;
        }

        // なにがuposジェクトwですか、なにそれ。初めから下にオブジェクトを持つステージならこれつよい
        if (!upObjectWillMove)
        {
            // When the upper objects stay put, the lower object is the one rotated, so moveObject
            // points at Low.
            moveObject = lowObjectParent;
        }

        var tutorial = gameObject.GetComponent<TutorialManager>();
        if (tutorial != null)
        {
            // A TutorialManager on this object forces the gacchanko tutorial on and makes
            // CheckSwipeIsActivated defer to it.
            DisplayGacchankoTutorial = true;
            tutorialManager = tutorial;
        }


        // がっちゃんこ用
        var objectRotateWithRigidbody = lowObjectParent.AddComponent<ObjectRotateWithRigidbody>();
        objectRotateWithRigidbody.LowObject = lowObjectParent;

        // Every child of "Up" becomes a step in hierarchy order, and step i is checked against
        // answersList[i].
        var upObjectCount = transform.parent.Find("Up").transform.childCount;
        upObjects = new GameObject[upObjectCount];
        for (int i = 0; i < upObjectCount; i++)
        {
            upObjects[i] = transform.parent.Find("Up").transform.GetChild(i).gameObject;
        }

        SetStageAnim();

        game.StageManager = this;
        // All up objects are enabled here; Start later hides every one except the first.
        for (int i = 0; i < upObjects.Length; i++)
        {
            upObjects[i].SetActive(true);
        }

        upEmitCtrls = new EmissionController[upObjects.Length];
        // Only the first child of Low gets the lower emission controller, which is added if
        // absent. TurnOnTheLight, by contrast, visits every child of Low.
        lowEmitCtrl = lowObjectParent.transform.GetChild(0).gameObject.GetComponent<EmissionController>();
        if (lowEmitCtrl == null)
        {
            lowEmitCtrl = lowObjectParent.transform.GetChild(0).gameObject.AddComponent<EmissionController>();
        }
        for (int i = 0; i < upObjects.Length; i++)
        {
            var emitctrl = upObjects[i].GetComponent<EmissionController>();
            if (emitctrl == null)
            {
                emitctrl = upObjects[i].AddComponent<EmissionController>();
            }
            this.upEmitCtrls[i] = emitctrl;
        }

        stageColorManager.SetIndex();
        stageColorManager.SetBlockColors(upObjects, lowObjectParent.transform.GetChild(0).gameObject);
    }

    // がっちゃんこされた時に
    public void PlayFusionParticle()
    {
        game.PlayFusionParticle();
    }

    /// <summary>
    /// Picks the animation component: StageAnimationForAnimals when rotating around the model
    /// collider center; otherwise StageAnimationsA is enabled and StageAnimationB disabled. The
    /// result may be null if the component is absent, and subclasses override this choice.
    /// </summary>
    protected virtual void SetStageAnim()
    {
        if (useModelColliderCenterAsRotateCenter)
        {
            appliedStageAnimation = gameObject.GetComponent<StageAnimationForAnimals>();
        }
        else
        {
            appliedStageAnimation = gameObject.GetComponent<StageAnimationsA>();
            var animB = gameObject.GetComponent<StageAnimationB>();

            if (animB != null)
            {
                animB.enabled = false;
            }
            if (appliedStageAnimation != null)
            {
                appliedStageAnimation.enabled = true;
            }
        }
    }

    public void BeginToShowAns()
    {
        // Flicking starts only when a display is assigned and holds at least one answer object,
        // and it uses the stage's higher color.
        if (answerImageDisplay != null && answerImageDisplay.ansObjList.Count > 0)
        {
            Color color = stageColorManager.GetHigherColor();
            answerImageDisplay.StartFlicking(color);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        stagePlayTimer = 0f;

        var inputManager = GacchankoInputManager.Instance;
        // Both a down swipe and a touch that ends without a drag set throwBool, which ends the
        // WaitForThrow shake loop.
        inputManager.onDownSwipe.AddListener(Throw);
        inputManager.onNoDragTouchEnd.AddListener(ThrowV);

        if (customCumTrs)
        {
            SetCustomCamera();
        }

        stageColorManager.SetBackGroundColor();
        // When useModelColliderCenterAsRotateCenter is true, none of the position assignments
        // below run and the scene layout is kept as placed.
        CurrentUpObject = upObjects[0];
        if (upObjectWillMove && !useModelColliderCenterAsRotateCenter)//上のオブジェクトが移動するとき
        {
            CurrentUpObject.transform.position = lowPos;
        }
        else if (!upObjectWillMove && !useModelColliderCenterAsRotateCenter)
        {
            CurrentUpObject.transform.position = upPos;
        }

        for (int i = 1; i < upObjects.Length; i++)
        {
            if (upObjectWillMove && !useModelColliderCenterAsRotateCenter)
            {
                upObjects[i].transform.position = lowPos;
            }
            else if (!upObjectWillMove && !useModelColliderCenterAsRotateCenter)
            {
                upObjects[i].transform.position = upPos;
            }
            // Only the first up object stays visible; GacchankoEndReset reactivates
            // CurrentUpObject later.
            upObjects[i].SetActive(false);
        }

        Rotating = false;
        // stageTransform is set only here, so the reparenting methods that use it depend on Start
        // having run.
        stageTransform = this.transform.parent;
        playing = true;
        GacchankoInputManager.Instance.CanTouch = true;
        firstCamPos = Camera.main.transform.position;
        if (upObjectWillMove && !useModelColliderCenterAsRotateCenter)
        {
            lowObjectParent.transform.position = upPos;
        }
        else if (!upObjectWillMove && !useModelColliderCenterAsRotateCenter)
        {
            lowObjectParent.transform.position = lowPos;
        }
        // Recorded after positioning; GacchankoEndReset and GetCameraMoveVector3 use this starting
        // point.
        firstObjectPos = lowObjectParent.transform.position;

        // onRotFinish gets two listeners: OnRotatingFinish rechecks readiness, and the auto-swipe
        // helper counts the rotation.
        onGacchankoCoroutineStart.AddListener(autoGacchanko.EndAutoSwipe);
        if(answerImageDisplay != null) onGacchankoCoroutineStart.AddListener(answerImageDisplay.KillFlicking);
        onGameClear.AddListener(game.GameClear);
        onGameClear.AddListener(GacchankoInputManager.Instance.OnClearCallback);
        onRewardSuggestTimePassed.AddListener(game.SuggestReward);
        onRotFinish.AddListener(OnRotatingFinish);
        onTutorialEnd.AddListener(game.HideTutorialCanvas);
        onRotFinish.AddListener(autoGacchanko.CountTimes);
        onGacchankoCoroutineEnd.AddListener(CheckAutoGacchankoOrNot);

        // An initial check, so a stage that begins already aligned lights up as ready.
        CheckGacchankoReady(moveObject.transform);
        Color color = stageColorManager.GetHigherColor();
        if(answerImageDisplay != null)  answerImageDisplay.ShowAnsFirst(color);
    }

    private void SetCustomCamera()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Example: with suggestRewardTime 30, the timer grows each frame until it reaches 30, and
        // the next frame fires the event once. Removing the listeners makes later frames invoke an
        // empty event, and a cleared stage never fires it.
        if (stagePlayTimer < Values.suggestRewardTime)
        {
            stagePlayTimer += Time.deltaTime;
        }
        else if (onRewardSuggestTimePassed != null && !cleared)
        {
            onRewardSuggestTimePassed.Invoke();
            onRewardSuggestTimePassed.RemoveAllListeners();
        }
    }

    public void SetParentOfLowObjectAsStageTransform()
    {
        this.moveObject.transform.parent = this.stageTransform;
    }

    /// <summary>
    /// 回転が終わったら呼ばれる。
    /// </summary>
    public void OnRotatingFinish()
    {
        this.Rotating = false;
        // The moved object is parented back under "Up" or under the stage root, depending on which
        // side moves. Readiness is then rechecked against the current answer.
        if (upObjectWillMove)
        {
            moveObject.transform.parent = transform.parent.Find("Up");
        }
        else
        {
            this.moveObject.transform.parent = this.stageTransform;
        }
        CheckGacchankoReady(this.moveObject.transform);
    }

    /// <summary>
    /// Lowをステージのトランスフォームの子にする。
    /// </summary>
    public void ResetFirstObj()
    {
        this.moveObject.transform.parent = this.stageTransform;
    }

    private Vector3 Get360Random()
    {
        // x is a whole number from 0 to 359 and z from 360 to 719, since the int overload excludes
        // the upper bound; y stays 0.
        return new Vector3(UnityEngine.Random.Range(0, TWOPI), 0f, UnityEngine.Random.Range(TWOPI, TWOPI * 2));
    }

    /// <summary>
    /// Lights the current up object and each direct child of Low that has an EmissionController;
    /// children without one are skipped.
    /// </summary>
    public void TurnOnTheLight()
    {
        EmissionController ec = CurrentUpObject.GetComponent<EmissionController>();
        if (ec != null)
        {
            ec.TurnOnTheLight();
        }
        foreach (Transform child in lowObjectParent.transform)
        {
            EmissionController lowec = child.gameObject.GetComponent<EmissionController>();
            if (lowec != null)
            {
                lowec.TurnOnTheLight();
            }
        }
    }

    public void TurnOffTheLight()
    {
        EmissionController ec = CurrentUpObject.GetComponent<EmissionController>();
        if (ec != null)
        {
            ec.TurnOffTheLight();
        }
        foreach (Transform child in lowObjectParent.transform)
        {
            EmissionController lowec = child.gameObject.GetComponent<EmissionController>();
            if (lowec != null)
            {
                lowec.TurnOffTheLight();
            }
        }
    }

    /// <summary>
    /// Starts the after-gacchanko emission coroutine on every stored controller. The coroutines are
    /// hosted by this component, so they stop if this GameObject is deactivated or destroyed.
    /// </summary>
    public void StageClearBlight()
    {
        foreach (var emitCtrl in upEmitCtrls)
        {
            if (emitCtrl != null)
            {
                StartCoroutine(emitCtrl.AfterGacchankoAnim());
            }
        }

        if (lowEmitCtrl != null)
        {
            StartCoroutine(lowEmitCtrl.AfterGacchankoAnim());
        }
    }

    public void TurnOffTheBlockSurfaceLight()
    {
        foreach (var emitCtrl in upEmitCtrls)
        {
            if (emitCtrl != null)
            {
                emitCtrl.AttractNotReadyTurnOffColor();
            }
        }

        if (lowEmitCtrl != null)
        {
            lowEmitCtrl.AttractNotReadyTurnOffColor();
        }


    }

    public void PlayGacchankoParticle()
    {
        // The particle object is activated before Play, because a system on an inactive GameObject
        // does not play.
        particleSystem.gameObject.SetActive(true);
        particleSystem.Play();
    }

    public GameObject GetCurrentUpObject()
    {
        return upObjects[currentNum];
    }

    public Vector3 GetCurrentAnswerPos()
    {
        return answersList[currentNum].answerPosition;
    }

    public Vector3 GetCurrentAnswerAngle()
    {
        return answersList[currentNum].answerAngles[0];
    }

    /// <summary>
    /// Reads the previous answer, the step just completed, so it requires currentNum to be at least
    /// 1. GetAxisForLowObjectRotation and GetNextLowPos below follow the same rule.
    /// </summary>
    public float GetAngleForLowObjectRotation()
    {
        return answersList[currentNum - 1].afterGacchankoCoroutineAngle;
    }

    public Vector3 GetAngleForAnsRot()
    {
        return answersList[currentNum].axisAfterGacchankoRotation;
    }

    public Vector3 GetAxisForLowObjectRotation()
    {
        return answersList[currentNum - 1].axisAfterGacchankoRotation;
    }

    public Vector3 GetNextLowPos()
    {
        return answersList[currentNum - 1].nextLowPos;
    }

    public bool JudgeClearTheGame()
    {
        // True on the last step: with three up objects, currentNum 2 gives 3 >= 3.
        return currentNum + 1 >= upObjects.Length;
    }


    public Vector3 GetCameraMoveVector3()
    {
        // Offset from the lower object's start to the camera's start, both captured in Start.
        return firstCamPos - firstObjectPos;
    }

    /// <summary>
    /// Restores play after a gacchanko. Positions snap back only when the lower object was the one
    /// moving; input is then re-enabled and the blocks show the not-ready state.
    /// </summary>
    public void GacchankoEndReset(Vector3 tmpPos)
    {
        Rotating = false;
        if (upObjectWillMove == false)
        {
            lowObjectParent.transform.position = firstObjectPos;
            Camera.main.transform.position = firstCamPos;
        }

        particleSystem.Stop();
        CurrentUpObject.SetActive(true);

        GacchankoInputManager.Instance.CanTouch = true;
        SetNotReadyGacchanko();
        playing = true;
    }

    /// <summary>
    /// Rounds an angle to the nearest multiple of 90, with halves going away from zero. For
    /// example, 134 gives quarters 1.49 and returns 90, while -135 gives -1.5, remainder 0.5, and
    /// returns -180.
    /// </summary>
    private float Get90RoundAngle(float val)
    {
        float quarters = val / 90;
        float sign = Mathf.Sign(quarters);
        int floor = Mathf.FloorToInt(Mathf.Abs(quarters));
        float remainder = Mathf.Abs(quarters) - floor;
        if (remainder < 0.5f)
        {
            return floor * sign * 90;
        }
        else
        {
            return (floor + 1) * sign * 90;
        }
    }

    /// <summary>
    /// Dims every block with the not-ready color, then raises onGacchankoNOTReady.
    /// </summary>
    private void SetNotReadyGacchanko()
    {
        foreach (var emitCtrl in upEmitCtrls)
        {
            if (emitCtrl != null)
            {
                emitCtrl.AttractNotReadyTurnOffColor();
            }
        }
        if (lowEmitCtrl != null)
        {
            lowEmitCtrl.AttractNotReadyTurnOffColor();
        }
        if (onGacchankoNOTReady != null)
        {
            onGacchankoNOTReady.Invoke();
        }
    }

    /// <summary>
    /// A coroutine that finishes in its first step: it lights the blocks, plays the attract sound
    /// and vibration, clears Rotating, then raises onGacchankoReady.
    /// </summary>
    private IEnumerator SetGacchankoReady()
    {
        foreach (var emitCtrl in upEmitCtrls)
        {
            if (emitCtrl != null)
            {
                emitCtrl.AttractReadyTurnOnColor();
            }
        }
        if (lowEmitCtrl != null)
        {
            lowEmitCtrl.AttractReadyTurnOnColor();
        }
        SoundPlayer.PlayAttractSE();
        SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.NotificationSuccess);
        Rotating = false;

        if (onGacchankoReady != null)
        {
            onGacchankoReady.Invoke();
        }
        yield break;
    }

    /// <summary>
    /// Turns moveObject to targetQuaternion over 0.6 seconds, using the angle kept by the last
    /// CheckGacchankoReady. It then shakes moveObject and the current up object in an endless
    /// DOTween loop, with vibration, until Throw or ThrowV sets throwBool.
    /// </summary>
    private IEnumerator WaitForThrow()
    {
        this.Rotating = true;
        throwBool = false;
        SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.NotificationSuccess);
        MoveObject.transform.DORotate(this.TargetQuaternion.eulerAngles, 0.6f);
        yield return new WaitForSeconds(0.6f);
        var upScale = CurrentUpObject.transform.localScale;
        var lowScale = LowObjectParent.transform.localScale;
        CurrentUpObject.transform.localScale = upScale;
        lowObjectParent.transform.localScale = lowScale;
        var beforeRot = CurrentUpObject.transform.rotation;
        // throwBool is cleared again after the turn, so a swipe made during the 0.6 second tween
        // does not end the shake.
        throwBool = false;

        // がっちゃんこ揺れ
        var seq = DOTween.Sequence()
            .Append(this.MoveObject.transform.DOShakeRotation(0.5f, 12f, 22, 10f))
            .Join(CurrentUpObject.transform.DOShakeRotation(0.5f, 12f, 22, 3f))
            .AppendInterval(0.5f)
            .SetLoops(-1, LoopType.Incremental)
            .Play();
        var timer = 0f;
        // Each frame with timer below 0.5 gives a light vibration. Once timer reaches 0.5, the
        // loop waits 0.5 seconds, gives a medium vibration and resets the timer.
        while (true)
        {
            if (timer >= 0.5f)
            {
                yield return new WaitForSeconds(0.5f); timer = 0f;
                SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactMedium);
            }
            else
            {
                SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactLight);
            }

            if (throwBool)
            {
                break;
            }
            timer += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        // Kill(false) stops the looping sequence without completing it, and the up object's
        // rotation is then restored to its value from before the shake.
        seq.Kill(false);
        CurrentUpObject.transform.rotation = beforeRot;
    }

    private void Throw()
    {
        throwBool = true;
    }

    private void ThrowV(Vector2 v)
    {
        throwBool = true;
    }

    /// <summary>
    /// Does nothing once play has stopped or the stage is cleared. The current step's answer angles
    /// are tried in order, and the first within angle degrees stays in targetQuaternion and starts
    /// SetGacchankoReady. Without a match, targetQuaternion holds the last angle tried, and
    /// not-ready is shown only if the step has any angles.
    /// </summary>
    public void CheckGacchankoReady(Transform movedTransform)
    {
        if (!playing || cleared)
        {
            return;
        }
        foreach (var ans in answersList[currentNum].answerAngles)
        {
            targetQuaternion = Quaternion.Euler(ans);
            if (Quaternion.Angle(movedTransform.rotation, targetQuaternion) <= angle)
            {
                StartCoroutine(SetGacchankoReady());
                return;
            }
        }
        if (answersList[currentNum].answerAngles.Length > 0)
        {
            SetNotReadyGacchanko();
        }
    }

    /// <summary>
    /// Listens to onGacchankoCoroutineEnd and continues automatically only while Game is in auto
    /// mode.
    /// </summary>
    void CheckAutoGacchankoOrNot()
    {
        if (game.AutoGacchankoMode)
        {
            game.StartAutoGacchanko();
        }
    }

    public void GetLeftSwipeResult()
    {
    }

    /// <summary>
    /// Editor helpers: SetAnswerN stores the current position of up object N-1 as its answer
    /// position, then hides that object.
    /// </summary>
    [ContextMenu("SetAnswer1")]
    private void SetAnswer1()
    {
        SetAnswer(0);
    }

    [ContextMenu("SetAnswer2")]
    private void SetAnswer2()
    {
        SetAnswer(1);
    }

    [ContextMenu("SetAnswer3")]
    private void SetAnswer3()
    {
        SetAnswer(2);
    }

    [ContextMenu("GoToFirstPos")]
    private void GoToFirstPos()
    {
        lowObjectParent = transform.parent.Find(LOW).gameObject;
        foreach (var go in upObjects)
        {
            go.transform.position = upPos;
        }
        lowObjectParent.transform.position = lowPos;
    }

    [ContextMenu("GoToAnsPos")]
    private void GoToAnsPos()
    {
        lowObjectParent = transform.parent.Find(LOW).gameObject;
        for (int i = 0; i < upObjects.Length; i++)
        {
            upObjects[i].transform.position = answersList[i].answerPosition;
        }

        lowObjectParent.transform.position = Vector3.zero;
    }

    [ContextMenu("InvertFirstPos")]
    private void InvPos()
    {
        // Overwrites the layout fields themselves, so the new heights stay in effect for this
        // instance.
        lowPos = new Vector3(0, -3f, 0);
        upPos = new Vector3(0, 2.7f, 0);
        GoToFirstPos();
    }

    private void SetAnswer(int i)
    {
        GameObject currentObject = upObjects[i];

        if (currentObject != null)
        {
            // Captures the position arranged by hand in the editor as this step's answer position.
            answersList[i].answerPosition = currentObject.transform.position;
        }

        currentObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// Without a tutorial every swipe is allowed. With one, Arrow.ANY is refused and each specific
    /// arrow is decided by the tutorial.
    /// </summary>
    public bool CheckSwipeIsActivated(Arrow arrow)
    {
        if (tutorialManager == null)
        {
            return true;
        }
        else if (arrow == Arrow.ANY)
        {
            return false;
        }
        else
        {
            return tutorialManager.CheckSwipeIsActivated(arrow);
        }
    }
}
