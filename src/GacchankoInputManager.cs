/*
 * Turns input from the scene's TouchPanel and the arrow keys into game events for touch start,
 * drag, swipe direction, flick and two-finger twist. Start works out a screen-size scale and calls
 * Initialize, which runs again on every scene load to find the new TouchPanel and stage manager
 * and hook OnTouchStart, OnTouching and OnTouchEnd to them. OnTouching measures the drag from
 * baseTouchPosition. Once that drag passes 60 scaled units on either axis, it raises onSwipe and
 * moves the base to the current point. SwipeCallBack then turns swipe vectors into direction
 * events, taking at most one every 0.18 s. CanTouch gates all single-finger handling.
 */
using UnityEngine;
using SolroTix;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
//TouchPanelを拡張
//全てのゲーム画面に絡む共通動作を請け負う
//将来的にStageManagerと融合する可能性はあります
public class GacchankoInputManager : SingletonMonobehaviour<GacchankoInputManager>
{
    //以下のDeltaPositionがスワイプの入力ベクトル(ドラッグした分の移動)
    public Vector2 DeltaPosition { get; private set; }

    //以下のアニメーションカーブはiTweenにデフォルトで入っているもので、このゲームでは
    //主に惰性回転や勝手にガチャンコが回ったり戻ったりする動きで使用しています
    [SerializeField]
    public AnimationCurve rotateCurve;
    [SerializeField]
    public AnimationCurve margeCurve;
    public AnimationCurve rotateCurve2;
    public AnimationCurve kurukuruCurve;
    public AnimationCurve gacchankoSizeCurve;

    //以下のTouchPanelクラスがシーンに存在しているタッチ完全制御クラス
    //将来的には、プレハブをとるか書き換えるか悩んでいます
    [SerializeField] TouchPanel touchPanel;

    //以下、タッチを管理する際に必要なフラグなど
    public bool CanTouch; //タッチが可能な状態か否か
    private bool dragged; //ドラッグ(スワイプ)したかどうか為に必要な情報
    private Vector2 flickDeltaPos; //一フレームのタッチの移動
    private Vector2 flickPrevPos; //一フレーム前のタッチの移動


    private float prevPinchAngle;   //前のピンチの角度
    private bool isStartTouch;  //ガチャガチャ君を実際に触れるかどうか
    private bool isPinch; //ピンチだったら
    private float touchTimer; //タッチし続けている時間
    private float autoRotateTimer; //オートエイムが適用している時間
    /// <summary>
    /// Update adds to this every frame, and only an accepted swipe in SwipeCallBack sets it back to
    /// zero.
    /// </summary>
    private float timer;    //ダブルタップを完全に防げてはいないためその処理で使用

    //重要!!!
    //このゲームではスワイプを検知するために、各イベントが発動したタッチのポジションをベースタッチポジションとして格納する必要がある
    private Vector2 baseTouchPosition = Vector2.zero;

    //スワイプを検知する際に、画面サイズが違う端末で挙動が変わらないようにするために、画面サイズを考慮する。
    private float screenSizeRate = 1.0f;

    //画面のタッチ位置を格納しておく。(もし前のフレームからタッチが外れた場合に、ドラッグ処理を無効にする処理が必要なため)
    private Vector2 lastFrameTouchPos;
    //現在のステージマネージャ
    private _StageManager currentStageManager;
    private Game game;
    //タップを取得できるようにする用
    public MyUnityEvent<Vector2> onTap = new MyUnityEvent<Vector2>();
    //スワイプを取得できるようにする用
    public MyUnityEvent<Vector2> onSwipe = new MyUnityEvent<Vector2>();
    /// <summary>
    /// These carry raw screen positions of single-finger touches and fire only for a touch that
    /// began while CanTouch was true.
    /// </summary>
    public MyUnityEvent<Vector2> onTouchStart = new MyUnityEvent<Vector2>();
    public MyUnityEvent<Vector2> onTouching = new MyUnityEvent<Vector2>();
    public MyUnityEvent<Vector2> onTouchEnd = new MyUnityEvent<Vector2>();
    //Dragしてない時のTouchEnd処理を取得できるようにする用
    public MyUnityEvent<Vector2> onNoDragTouchEnd = new MyUnityEvent<Vector2>();
    //タッチし続けている際に自動でドラッグ処理が発生するためそのイベントが呼ばれた際呼ばれる。
    public MyUnityEvent<Vector2> onAutoDrag = new MyUnityEvent<Vector2>();

    //右にスワイプした際に歯車を左に回転
    public MyUnityEvent onRightSwipe = new MyUnityEvent();
    /// <summary>
    /// Arrow keys in Update raise the four straight directions. onHidariUeSwipe and
    /// onMigiShitaSwipe come only from JudgeSwipeWithDiagonals.
    /// </summary>
    public MyUnityEvent onLeftSwipe = new MyUnityEvent();
    public MyUnityEvent onUpSwipe = new MyUnityEvent();
    public MyUnityEvent onDownSwipe = new MyUnityEvent();
    public MyUnityEvent onHidariUeSwipe = new MyUnityEvent();
    public MyUnityEvent onMigiShitaSwipe = new MyUnityEvent();
    /// <summary>
    /// Carries the change in degrees, since the last frame, of the line joining the two fingers.
    /// </summary>
    public MyUnityEvent<float> onPinchRotate = new MyUnityEvent<float>();

    /// <summary>
    /// Raised on release with the last frame's scaled finger movement, not the whole drag.
    /// </summary>
    public MyUnityEvent<Vector2> onFlick = new MyUnityEvent<Vector2>();

    //スワイプする際に必要な最低限のドラッグの距離(とりあえず1080x1920の解像度のデバイスに合わせてます。)
    //これはたしかエディタだと、640x960だったから、絶対値だと縮小しているから、反映されていないよって話だったので。
    private float requiredDeltaPerOneHorizontalDrag = 60.0f;
    /// <summary>
    /// Both thresholds are compared with DeltaPosition after it has been scaled by screenSizeRate,
    /// so they count in 1080-wide units rather than raw pixels.
    /// </summary>
    private float requiredDeltaPerOneVerticalDrag = 60.0f;

    protected override void Start()
    {
        base.Start();
        game = FindObjectOfType<Game>();
        SceneManager.sceneLoaded += OnSceneLoaded;

        //画面サイズの違いを吸収するための倍率を計算
        Camera mainCamera = Camera.main;
        // Doubling the right edge's world x gives the view width when the camera is centred on x =
        // 0. Dividing by orthographicSize (half the view height) then adds an aspect factor on top
        // of the 1080-over-pixel-width scale.
        Vector3 viewportCorner = mainCamera.ViewportToWorldPoint(new Vector3(1f, 0f, 1f));
        float worldWidth = viewportCorner.x * 2f;
        if (mainCamera.orthographic)
        {
            screenSizeRate = worldWidth / mainCamera.orthographicSize * (1080f / Screen.width);
        }
        else
        {
            // On a 720-pixel-wide screen this is 1.5, so a 40-pixel drag counts as 60.
            screenSizeRate = 1080f / Screen.width;
        }

        // This call covers the scene already open when Start runs. Later scenes reach Initialize
        // through OnSceneLoaded.
        Initialize();
    }

    void Update()
    {
        timer += Time.deltaTime;

        //矢印キーでもスワイプイベントを発生させる
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            // Keys raise direction events directly, skipping onSwipe and the 0.18 s gap in
            // SwipeCallBack.
            onUpSwipe.Invoke();
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            onDownSwipe.Invoke();
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            onRightSwipe.Invoke();
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            onLeftSwipe.Invoke();
        }
    }

    //シーンが変わった時に呼ばれる関数
    public void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Initialize();
    }
    //Sceneのタッチパネルが変わった際に、その処理を再割り当てする用の関数
    void Initialize()
    {
        //プレハブからシーンに置かれたTouchPanelの取得
        touchPanel = GameObject.FindGameObjectWithTag("TouchPanel").GetComponent<TouchPanel>();

        //現在のステージマネージャもプレハブであるがため、こちらのスクリプトから介入して使えるように
        currentStageManager = FindObjectOfType<_StageManager>();

        //TouchPanelスクリプトで発火させたイベントの使用
        touchPanel.OnTouchStart.AddListener(OnTouchStart);
        //TouchPanelスクリプトで発火させたイベントの使用
        touchPanel.OnTouchEnd.AddListener(OnTouchEnd);
        //TouchPanelスクリプトで発火させたイベントの使用
        touchPanel.OnTouching.AddListener(OnTouching);
        // Turns each raw swipe vector into direction events through SwipeCallBack. onSwipe outlives
        // the scene, so the listener added on the last load is removed first.
        onSwipe.RemoveListener(SwipeCallBack);
        onSwipe.AddListener(SwipeCallBack);
    }

    //タッチを開始した際に呼ばれるイベントが発火された際を想定した処理
    //たった一本指のタッチだけを検知して、画面の端から端までスワイプされると歯車が一周するイメージ
    void OnTouchStart(Vector2 touchPosition)
    {
        //X上昇、Yは未検証 しかし変数格納、引数書き換え部分は以下の注意が必要
        isPinch = false;
        // Exactly two touches at start put this whole touch in pinch mode. One finger, or three or
        // more, take the single-finger path.
        if (Input.touchCount == 2)
        {
            isPinch = true;
        }
        if (isPinch)
        {
            Touch touch1 = Input.GetTouch(0);
            Touch touch2 = Input.GetTouch(1);

            Vector2 pos1 = touch1.position;
            Vector2 pos2 = touch2.position;

            // Ordering the fingers left to right gives dx of zero or more, so Atan2 stays within
            // -90 to 90 degrees. Without this, swapping which finger is index 0 would turn the
            // angle by 180 degrees.
            if (pos1.x > pos2.x)
            {
                Vector2 tmp = pos1;
                pos1 = pos2;
                pos2 = tmp;
            }

            float dx = pos2.x - pos1.x;
            float dy = pos2.y - pos1.y;

            float radians = Mathf.Atan2(dy, dx);
            // Storing the start angle means the first OnTouching call reports only the change
            // since this point.
            prevPinchAngle = radians * Mathf.Rad2Deg;
        }
        else
        {
            touchTimer = 0;
            autoRotateTimer = 0;
            dragged = false;    //このフレームはドラッグしてないよって状態で初期化
            // The permission is fixed when the touch starts: turning CanTouch on mid-touch does
            // not make this touch count.
            isStartTouch = CanTouch;    //機能停止中でなければタッチして良い、機能停止中だったらタッチしてはいけない。
            if (isStartTouch)
            {
                DeltaPosition = Vector2.zero;
                baseTouchPosition = touchPosition;  //ベースタッチポジションの格納
                flickDeltaPos = Vector2.zero;
                flickPrevPos = touchPosition;

                //他のクラスでこのイベントを使えるようにする
                if (onTouchStart != null)
                    onTouchStart.Invoke(touchPosition);
            }
        }


    }
    //タッチする際に呼ばれるイベントが発火された際を想定した処理
    //スワイプ用の処理も一緒くたにしているので、これから先追加するであろう、離れた際や押し伏せた際の処理が入ったりする可能性がある。
    void OnTouching(Vector2 touchPosition)
    {
        if (isPinch)
        {
            // A lifted finger leaves one touch: the twist does nothing until two are down again.
            if (Input.touchCount < 2) return;
            Touch touch1 = Input.GetTouch(0);
            Touch touch2 = Input.GetTouch(1);

            Vector2 pos1 = touch1.position;
            Vector2 pos2 = touch2.position;

            if (pos1.x > pos2.x)
            {
                Vector2 tmp = pos1;
                pos1 = pos2;
                pos2 = tmp;
            }

            float dx = pos2.x - pos1.x;
            float dy = pos2.y - pos1.y;

            float radians = Mathf.Atan2(dy, dx);
            float angle = radians * Mathf.Rad2Deg;

            // A counterclockwise turn gives a positive value: if the angle goes from 10 to 25
            // degrees, 15 is sent.
            onPinchRotate.Invoke(angle - prevPinchAngle);
            prevPinchAngle = angle;
        }
        else
        {
            //ドラッグ量の更新
            //baseTouchpositoonと比較しているのはReleaseビルドの場合、baseTouchPositionが0.0になるため
            DeltaPosition = (touchPosition - baseTouchPosition) * screenSizeRate;
            // DeltaPosition is measured from the last swipe point, while flickDeltaPos is only
            // this frame's step. With screenSizeRate 1.5, a finger 30 pixels right of the base
            // gives 45, still short of the 60 needed for a swipe.
            flickDeltaPos = (touchPosition - flickPrevPos) * screenSizeRate;
            flickPrevPos = touchPosition;
            //最初のインターバルの更新
            touchTimer += Time.deltaTime;
            //オートエイムのインターバルの更新
            autoRotateTimer += Time.deltaTime;
            //機能停止中にタッチしていると、フラグがactiveになってしまうため必須
            if (isStartTouch && !CanTouch)
            {
                // If CanTouch goes off mid-touch, onTouchEnd fires once here. Every later frame of
                // that touch then returns early at the next check.
                isStartTouch = false;

                //他のクラスでこのイベントを使えるようにする
                if (onTouchEnd != null)
                    onTouchEnd.Invoke(touchPosition);
            }

            //エラー回避対策 前のアプデで導入された部分(削除してはいけない)
            if (isStartTouch == false) return;
            if (CanTouch == false) return;

            //スワイプ用にタッチ位置の格納
            lastFrameTouchPos = touchPosition;

            //他のクラスでこのイベントを使えるようにする
            if (onTouching != null)
                onTouching.Invoke(touchPosition);

            // The horizontal axis is tested first, but onSwipe still gets the whole vector. Moving
            // the base to the current point means one long drag fires a new swipe each time
            // another 60 scaled units are covered.
            if (Mathf.Abs(DeltaPosition.x) > requiredDeltaPerOneHorizontalDrag)
            {
                //スワイプ用のタッチ位置の格納
                baseTouchPosition = touchPosition;
                //他のクラスでこの変数を使えるようにする
                dragged = true;

                //他のクラスでこのイベントを使えるようにする
                if (onSwipe != null)
                    onSwipe.Invoke(DeltaPosition);
            }
            else if (Mathf.Abs(DeltaPosition.y) > requiredDeltaPerOneVerticalDrag)
            {
                dragged = true;
                //スワイプ用のタッチ位置の格納
                baseTouchPosition = touchPosition;
                if (onSwipe != null)
                    onSwipe.Invoke(DeltaPosition);
            }
            //自動ドラッグのさせ方。
            //ドラッグ済みかつ、一定時間以上タッチし続けていたら、一定の間隔で自動ドラッグさせる
            else if (dragged && touchTimer > Values.autoRotateStartTime && autoRotateTimer > Values.autoRotateInterval)
            {
                autoRotateTimer = 0;

                //他のクラスでこのイベントを使えるようにする
                if (onSwipe != null)
                    onSwipe.Invoke(DeltaPosition);
            }
        }





    }

    //タッチをやめた際に呼ばれるイベントが発火した際に呼ばれる処理
    void OnTouchEnd(Vector2 touchPosition)
    {
        //ドラッグしていないのにOnTouchEndが呼ばれた際にイベントを呼ぶ
        if (dragged == false)
        {
            // This is not gated by CanTouch, so it fires on any release where this touch produced
            // no swipe.
            if (onNoDragTouchEnd != null)
                onNoDragTouchEnd.Invoke(touchPosition);
        }


        //isStartTouch : タッチ可のフラグ
        //canTouch     : 触れる状態のフラグ
        if (isStartTouch && CanTouch)
        {
            //エイムアシストに必要なイベント
            onFlick.Invoke(flickDeltaPos);
            //他のクラスでこのイベントを使えるようにする
            if (onTouchEnd != null)
                onTouchEnd.Invoke(touchPosition);
            // DeltaPosition is cleared only on an allowed release. After any other release it
            // keeps its last value until the next touch starts.
            DeltaPosition = Vector2.zero;
        }

    }

    void SwipeCallBack(Vector2 swipeVector)
    {
        // A swipe arriving less than 0.18 s after the last accepted one is dropped without
        // resetting timer. For example, a second swipe 0.1 s later is ignored, and one 0.2 s later
        // is judged.
        if (timer >= 0.18f)
        {
            timer = 0;
            //どっからでもおけ~新デザインだよ
            if (onMigiShitaSwipe != null)
            {
                // onMigiShitaSwipe is created with the field, so the diagonal judge runs unless
                // something assigns null to that public field.
                JudgeSwipeWithDiagonals(swipeVector);
            }
            else
            {
                JudgeFourWaySwipe(swipeVector);
            }
        }

    }

    /// <summary>
    /// Hooks the scene's ObjectRotateWithRigidbody to touch start, drag, flick and pinch events,
    /// then calls its InvokeIt.
    /// </summary>
    public void OnClearCallback()
    {
        ObjectRotateWithRigidbody gachankoMove = FindObjectOfType<ObjectRotateWithRigidbody>();
        onTouchStart.AddListener(gachankoMove.GrabBlockAndStopIt);
        onTouching.AddListener(gachankoMove.GrabBlockAndRotateIt);
        onFlick.AddListener(gachankoMove.AddTorqueForceWithModeImpulse);
        onPinchRotate.AddListener(gachankoMove.SpinObject);

        gachankoMove.InvokeIt();
    }

    void JudgeFourWaySwipe(Vector2 swipeVector)
    {
        // IsHorizontalSwipe picks the axis, and the sign on that axis picks the direction. A zero
        // vector gives NaN in the angle test, and NaN is not above 35, so it counts as a right
        // swipe.
        if (IsHorizontalSwipe(swipeVector) && swipeVector.x >= 0)
        {
            if (onRightSwipe != null)
                onRightSwipe.Invoke();
        }
        else if (IsHorizontalSwipe(swipeVector) && swipeVector.x <= 0)
        {
            if (onLeftSwipe != null)
                onLeftSwipe.Invoke();
        }
        else if (IsHorizontalSwipe(swipeVector) == false && swipeVector.y >= 0)
        {
            if (onUpSwipe != null)
                onUpSwipe.Invoke();
        }
        else if (IsHorizontalSwipe(swipeVector) == false && swipeVector.y <= 0)
        {
            if (onDownSwipe != null)
                onDownSwipe.Invoke();
        }
    }
    /// <summary>
    /// Opposite-sign quadrants split at 45 degrees by comparing squares. The lower-left quadrant
    /// counts as horizontal up to 39 degrees from the x axis, and the upper-right up to 35. So
    /// (100, 80), at 38.7 degrees, is vertical (up), while (-100, -80) is horizontal (left).
    /// </summary>
    bool IsHorizontalSwipe(Vector2 vec)
    {
        Debug.Log("atan : " + (Mathf.Rad2Deg * Mathf.Atan(vec.y / vec.x)).ToString());

        if ((vec.x < 0 && vec.y > 0) || (vec.x > 0 && vec.y < 0))
        {
            if (vec.x * vec.x > vec.y * vec.y)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else if (vec.x < 0 && vec.y < 0)
        {
            if ((Mathf.Rad2Deg * Mathf.Atan(vec.y / vec.x)) % 90 > 39)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            if ((Mathf.Rad2Deg * Mathf.Atan(vec.y / vec.x)) % 90 > 35)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
    /// <summary>
    /// The vector is sorted by quadrant. Upper-right and lower-left split into straight directions
    /// only, at 45 degrees. Upper-left and lower-right add a diagonal band from 22 to 75 degrees
    /// off horizontal.
    /// </summary>
    void JudgeSwipeWithDiagonals(Vector2 vec)
    {
        if (vec.x > 0 && vec.y > 0)
        {
            if (Mathf.Approximately(vec.x, 0.0f))
            {
                onUpSwipe.Invoke();
            }
            else if ((Mathf.Rad2Deg * Mathf.Atan(vec.y / vec.x)) % 90 > 45)
            {
                onUpSwipe.Invoke();
            }
            else
            {
                onRightSwipe.Invoke();
            }
        }
        else if (vec.x <= 0 && vec.y >= 0)
        {
            if (Mathf.Approximately(vec.x, 0.0f))
            {
                onUpSwipe.Invoke();
                return;
            }
            // With x negative and y zero or more, y/x is zero or negative, so negating gives the
            // angle above horizontal. (-100, 30) gives 16.7, which is left, and (-100, 100) gives
            // 45, which is upper-left.
            float degrees = (Mathf.Rad2Deg * Mathf.Atan(vec.y / vec.x)) % 90;
            degrees *= (-1.0f);
            //22.5 + 22.5 + 30 = 75
            if (degrees <= 22)
            {
                onLeftSwipe.Invoke();
            }
            else if (degrees <= 75)
            {
                onHidariUeSwipe.Invoke();
            }
            else
            {
                onUpSwipe.Invoke();
            }
        }
        else if (vec.x <= 0 && vec.y <= 0)
        {

            // Both parts are zero or negative here, so y/x is zero or more and Atan gives 0 to 90
            // degrees; anything steeper than 45 counts as down.
            if (Mathf.Approximately(vec.x, 0.0f))
            {
                onDownSwipe.Invoke();
            }
            else if ((Mathf.Rad2Deg * Mathf.Atan(vec.y / vec.x)) % 90 > 45)
            {
                onDownSwipe.Invoke();
            }
            else
            {
                onLeftSwipe.Invoke();
            }
        }
        else
        {
            // This branch also catches x positive with y exactly zero. For (100, 0) the angle is
            // 0, so it counts as a right swipe.
            if (Mathf.Approximately(vec.x, 0.0f))
            {
                onDownSwipe.Invoke();
            }
            else
            {
                // Negating y makes the angle below horizontal positive. (100, -300) gives 71.6,
                // which is lower-right, and (100, -400) gives 76, which is down.
                float degrees = (Mathf.Rad2Deg * Mathf.Atan((-vec.y) / vec.x)) % 90;
                //22.5 + 22.5 + 30 = 75
                if (degrees <= 22)
                {
                    onRightSwipe.Invoke();
                }
                else if (degrees <= 75)
                {
                    onMigiShitaSwipe.Invoke();
                }
                else
                {
                    onDownSwipe.Invoke();
                }
            }
        }
    }

}
