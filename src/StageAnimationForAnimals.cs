/*
 * Drives the animal stage: swipes turn the current moving piece in 90° steps, and a ready timer
 * then drops it onto the stacked pieces below. Each swipe handler places the shared
 * RotationParentTransform at the piece's centre with identity rotation, makes the piece its child
 * and tweens one Euler axis. Rotating is set to true at the start of each turn and blocks both
 * further swipes and a drop. Once the stage manager reports ready, Update counts to
 * Values.gacchankoWaitTime and TryGacchanko starts the Gacchanko coroutine. That coroutine snaps
 * and lowers the piece, attaches it to LowObjectParent and, when the stage is cleared, plays the
 * finish effect. Otherwise it rotates the lower stack, moves it to its next position and passes
 * tmpPos to GacchankoEndReset.
 */
using DG.Tweening;
using SolroTix;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using HyperCasual.Vibration;

/// <summary>
/// Specialises StageAnimation and reads all stage state through the inherited _stageManager and the
/// GacchankoInputManager singleton.
/// </summary>
public class StageAnimationForAnimals : StageAnimation
{
    /// <summary>
    /// Seconds counted since the last ready signal. ReadyCallBack, NOTReadyCallBack, TryGacchanko
    /// and both axis helpers set it back to zero.
    /// </summary>
    private float gacchankoTimer = 0;
    /// <summary>
    /// When true, Update advances gacchankoTimer toward the automatic drop.
    /// </summary>
    private bool timerON = false;
    /// <summary>
    /// Pivot for RotateObjectWithAxis, RotateObjectYAxis and the two axis helpers. It is set in
    /// Start and again on every onGacchankoCoroutineEnd.
    /// </summary>
    private Vector3 currentLowObjectCenterPosition;
    /// <summary>
    /// Written at the end of RotateLowObjectWithAxis and handed to GacchankoEndReset as the last
    /// step of Gacchanko.
    /// </summary>
    private Vector3 tmpPos;

    /// <summary>
    /// Centre of the finish object, read in Awake while that object is still active.
    /// </summary>
    private Vector3 objectCenterPos;

    private void Awake()
    {
        // The base setup runs before _stageManager is read below.
        base.Awake();
        if (_stageManager.FinishObject != null)
        {
            objectCenterPos = StageAnimation.GetCenterPosition(_stageManager.FinishObject.transform);
            // The finish object stays hidden until the clear branch of Gacchanko parents it and
            // turns it on.
            _stageManager.FinishObject.SetActive(false);
        }
    }

    private void Start()
    {
        // Each of the six swipe events maps to one handler. Left and right turn about y, up and
        // down about x, and the two diagonal swipes turn about z.
        GacchankoInputManager.Instance.onRightSwipe.AddListener(RotateRightLowObject);
        GacchankoInputManager.Instance.onLeftSwipe.AddListener(RotateLeftLowObject);
        GacchankoInputManager.Instance.onDownSwipe.AddListener(RotateDownLowObject);
        GacchankoInputManager.Instance.onUpSwipe.AddListener(RotateUpLowObject);
        GacchankoInputManager.Instance.onHidariUeSwipe.AddListener(RotateTaosuObjectHidariUe);
        GacchankoInputManager.Instance.onMigiShitaSwipe.AddListener(RotateTaosuObjectMigiShita);
        // The ready and not-ready signals start and stop the drop timer. The coroutine-end signal
        // refreshes the pivot, and every finished rotation calls Appropreate.
        _stageManager.onGacchankoReady.AddListener(ReadyCallBack);
        _stageManager.onGacchankoNOTReady.AddListener(NOTReadyCallBack);
        _stageManager.onGacchankoCoroutineEnd.AddListener(SetCurrentCenterPos);
        _stageManager.onRotFinish.AddListener(Appropreate);
        // Seeds the pivot so that rotations before the first drop have a centre to turn around.
        SetCurrentCenterPos();
    }

    /// <summary>
    /// Places the current piece onto the stack, then either finishes the stage or rotates and moves
    /// the stack and selects the next piece.
    /// </summary>
    public override IEnumerator Gacchanko()
    {
        // A drop while a turn tween is running exits at once. TryGacchanko has already stopped the
        // timer, so no new attempt is made until ready fires again.
        if (_stageManager.Rotating)
        {
            yield break;
        }
        GamePausePhase();
        yield return StartCoroutine(GamePausePhase());
        _stageManager.TurnOffTheBlockSurfaceLight();
        // Snaps to the manager's target rotation, so any turn still in progress is replaced by the
        // exact answer orientation.
        _stageManager.MoveObject.transform.rotation = _stageManager.TargetQuaternion;
        Vector3 moveTrsPos = _stageManager.MoveObject.transform.position;
        // Keeps the piece's x and z but sets y to 0; for example (2, 3.5, 1) becomes (2, 0, 1).
        Vector3 ansPos = new Vector3(moveTrsPos.x, 0, moveTrsPos.z);
        // These two moves run over katiSec alongside AfterGacchankoEfect and are not awaited on
        // their own.
        _stageManager.MoveObject.transform.DOMove(ansPos, katiSec).SetEase(GacchankoInputManager.Instance.margeCurve);
        _stageManager.LowObjectParent.transform.DOMove(_stageManager.GetCurrentAnswerPos(), katiSec).SetEase(GacchankoInputManager.Instance.margeCurve);

        yield return StartCoroutine(AfterGacchankoEfect());

        // Sets the final position directly and then parents the piece to the stack, so it follows
        // every later move and rotation of LowObjectParent.
        _stageManager.CurrentUpObject.transform.position = ansPos;
        _stageManager.CurrentUpObject.transform.parent = _stageManager.LowObjectParent.transform;
        VibrationManager.Instance.Vibrate(VibrationManager.VibrationType.ImpactHeavy);
        // The finish effect needs both a finish object and a cleared judgement.
        if (_stageManager.FinishObject != null && _stageManager.JudgeClearTheGame())
        {
            SoundPlayer.PlayCombineSENotClear();
            // When the finish rotation is fixed, the stack first turns to the answer angle and the
            // code waits the same moveSec.
            if (_stageManager.isFinishRotWillFixed)
            {
                var ansRot = _stageManager.GetAngleForAnsRot();
                _stageManager.LowObjectParent.transform.DORotate(ansRot, moveSec);
                yield return new WaitForSeconds(moveSec);

            }

            // The rotation parent is moved to the stack's centre before the stack is attached, so
            // the squash and spin below happen around that centre.
            _stageManager.RotationParentTransform.transform.position = StageAnimation.GetCenterPosition(_stageManager.LowObjectParent.transform);
            _stageManager.LowObjectParent.transform.parent = _stageManager.RotationParentTransform.transform;
            // Over 1.6 s, y scale falls to 0 while the stack adds -2880° (4 × -720) about world y.
            // The 1.6 s wait that follows covers both tweens.
            _stageManager.RotationParentTransform.transform.DOScaleY(0, 1.6f).SetEase(GacchankoInputManager.Instance.gacchankoSizeCurve);
            _stageManager.RotationParentTransform.transform.DORotate(new Vector3(0f, -720f * 4f), 1.6f, RotateMode.WorldAxisAdd).SetEase(GacchankoInputManager.Instance.kurukuruCurve);
            yield return new WaitForSeconds(1.6f);
            // Every child of the stack is hidden, and the finish object is attached and shown in
            // their place.
            foreach (Transform child in _stageManager.LowObjectParent.transform)
            {
                child.gameObject.SetActive(false);
            }
            _stageManager.FinishObject.transform.parent = _stageManager.LowObjectParent.transform;
            _stageManager.PlayFusionParticle();
            _stageManager.FinishObject.SetActive(true);
        }

        // A short bounce of 0.2 per axis over 0.4 s with 8 vibrations, played whether or not the
        // stage was cleared.
        _stageManager.LowObjectParent.transform.DOPunchScale(new Vector3(0.2f, 0.2f, 0.2f), 0.4f, 8);

        // On clear, ClearShori runs to the end and then the coroutine stored by TryGacchanko is
        // stopped. When that stored coroutine is this one, the advance steps below are not
        // reached.
        if (_stageManager.JudgeClearTheGame())
        {
            _stageManager.CurrentUpObject.transform.parent = _stageManager.LowObjectParent.transform;

            // Optionally replaces the scene's ambient light with the parsed colour once the stage
            // is cleared.
            if (_stageManager.useBlightenLight)
            {
                var clearLightColor = Color.white;
                ColorUtility.TryParseHtmlString("#EFF3E4", out clearLightColor);
                RenderSettings.ambientLight = clearLightColor;
            }
            yield return StartCoroutine(ClearShori());
            StopCoroutine(_stageManager.Coroutine);
        }
        yield return new WaitForSeconds(0.15f);
        VibrationManager.Instance.Vibrate(VibrationManager.VibrationType.ImpactLight);
        // Advances the piece counter between two 0.15 s pauses.
        _stageManager.CurrentNum += 1;
        yield return new WaitForSeconds(0.15f);

        // The stack's centre is taken before it turns and is passed in as the fixed pivot for the
        // whole rotation.
        Vector3 lowCenterPos = StageAnimation.GetCenterPosition(_stageManager.LowObjectParent.transform);
        Vector3 targetAxis = _stageManager.GetAxisForLowObjectRotation();
        float targetAngle = _stageManager.GetAngleForLowObjectRotation();
        yield return StartCoroutine(RotateLowObjectWithAxis(targetAngle, targetAxis, lowCenterPos));

        // This move is not awaited directly; the WaitForSeconds(moveSec) below covers it.
        _stageManager.LowObjectParent.transform.DOMove(
            _stageManager.GetNextLowPos(), StageAnimation.moveSec);
        _stageManager.TurnOffTheLight();
        // The next piece becomes MoveObject, so the swipe handlers act on it from this point on.
        _stageManager.CurrentUpObject = _stageManager.GetCurrentUpObject();
        _stageManager.MoveObject = _stageManager.CurrentUpObject;
        yield return new WaitForSeconds(StageAnimation.moveSec);

        // tmpPos was set when RotateLowObjectWithAxis finished.
        _stageManager.GacchankoEndReset(tmpPos);
        GacchankoCoroutineFinish();
    }


    /// <summary>
    /// Turns the piece -90° about y over 0.18 s. It only acts when a right swipe is allowed and no
    /// turn is running, and RotateCallBack runs when the tween completes.
    /// </summary>
    public void RotateRightLowObject()
    {
        if (_stageManager.CheckSwipeIsActivated(Arrow.RIGHTARROW))
        {
            if (!_stageManager.Rotating)
            {
                _stageManager.Rotating = true;
                _stageManager.RotationParentTransform.position = StageAnimation.GetCenterPosition(_stageManager.MoveObject.transform);
                _stageManager.RotationParentTransform.rotation = Quaternion.identity;
                _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
                Vector3 firstRotEuler = _stageManager.RotationParentTransform.rotation.eulerAngles;
                // The rotation was just set to identity, so every Euler component is 0 and the
                // tween starts from 0.
                float first = _stageManager.RotationParentTransform.rotation.eulerAngles.x;
                DOTween.To(() => first, (float val) =>
                {
                    _stageManager.RotationParentTransform.rotation
                       = Quaternion.Euler(firstRotEuler.x, val, firstRotEuler.z);
                }, -90f, 0.18f)
                    .SetEase(GacchankoInputManager.Instance.rotateCurve)
                    .OnComplete(() => RotateCallBack());
                // Vib runs beside the tween as its own coroutine.
                StartCoroutine(Vib());
            }
        }
    }


    /// <summary>
    /// Same as the right-swipe turn but toward +90° about y.
    /// </summary>
    public void RotateLeftLowObject()
    {
        if (_stageManager.CheckSwipeIsActivated(Arrow.LEFTARROW))
        {
            if (!_stageManager.Rotating)
            {
                _stageManager.Rotating = true;
                _stageManager.RotationParentTransform.position = StageAnimation.GetCenterPosition(_stageManager.MoveObject.transform);
                _stageManager.RotationParentTransform.rotation = Quaternion.identity;
                _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
                Vector3 firstRotEuler = _stageManager.RotationParentTransform.rotation.eulerAngles;
                float first = _stageManager.RotationParentTransform.rotation.eulerAngles.x;
                // The tween is wrapped in a Sequence, and RotateCallBack is attached to the
                // sequence's completion rather than to the tween.
                var seq = DOTween.Sequence();
                var tween = DOTween.To(() => first, (float val) =>
                {
                    _stageManager.RotationParentTransform.rotation
                       = Quaternion.Euler(firstRotEuler.x, val, firstRotEuler.z);
                }, 90f, 0.18f)
                    .SetEase(GacchankoInputManager.Instance.rotateCurve);

                seq.Append(tween)
                    .OnComplete(() => RotateCallBack());

                StartCoroutine(Vib());
                seq.Play();
            }
        }
    }

    /// <summary>
    /// Applies the left turn (+90° about y) at once with no tween. It calls onRotFinish directly
    /// instead of RotateCallBack.
    /// </summary>
    public void RotateLeftResult()
    {
        _stageManager.Rotating = true;
        _stageManager.RotationParentTransform.position = StageAnimation.GetCenterPosition(_stageManager.MoveObject.transform);
        _stageManager.RotationParentTransform.rotation = Quaternion.identity;
        _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
        var afterEulerRot = _stageManager.RotationParentTransform.rotation.eulerAngles;
        _stageManager.RotationParentTransform.rotation = Quaternion.Euler(afterEulerRot.x, 90, afterEulerRot.z);
        _stageManager.onRotFinish.Invoke();
    }

    /// <summary>
    /// Sets the piece to the current answer angle at once, using the same reparenting as the swipe
    /// turns, then calls onRotFinish.
    /// </summary>
    public void GoToAns()
    {
        _stageManager.Rotating = true;
        _stageManager.RotationParentTransform.position = StageAnimation.GetCenterPosition(_stageManager.MoveObject.transform);
        _stageManager.RotationParentTransform.rotation = Quaternion.identity;
        _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
        _stageManager.RotationParentTransform.rotation = Quaternion.Euler(_stageManager.GetCurrentAnswerAngle());
        _stageManager.onRotFinish.Invoke();
    }

    /// <summary>
    /// Applies -90° about x at once and then calls onRotFinish.
    /// </summary>
    public void RotateDownResult()
    {
        _stageManager.Rotating = true;
        _stageManager.RotationParentTransform.position = StageAnimation.GetCenterPosition(_stageManager.MoveObject.transform);
        _stageManager.RotationParentTransform.rotation = Quaternion.identity;
        _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
        var afterEulerRot = _stageManager.RotationParentTransform.rotation.eulerAngles;
        _stageManager.RotationParentTransform.rotation = Quaternion.Euler(-90, afterEulerRot.y, afterEulerRot.z);
        _stageManager.onRotFinish.Invoke();
    }

    /// <summary>
    /// Tweens x from 0 to +90° over 0.18 s when an up swipe is allowed and no turn is running.
    /// </summary>
    public void RotateUpLowObject()
    {
        if (_stageManager.CheckSwipeIsActivated(Arrow.UPARROW))
        {
            if (!_stageManager.Rotating)
            {
                _stageManager.Rotating = true;
                _stageManager.RotationParentTransform.position = StageAnimation.GetCenterPosition(_stageManager.MoveObject.transform);
                _stageManager.RotationParentTransform.rotation = Quaternion.identity;
                _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
                Vector3 firstRotEuler = _stageManager.RotationParentTransform.rotation.eulerAngles;
                float first = _stageManager.RotationParentTransform.rotation.eulerAngles.y;
                DOTween.To(() => first, (float val) =>
                {
                    _stageManager.RotationParentTransform.rotation
                       = Quaternion.Euler(val, firstRotEuler.y, firstRotEuler.z);
                }, 90f, 0.18f)
                    .SetEase(GacchankoInputManager.Instance.rotateCurve)
                    .OnComplete(() => RotateCallBack());
                StartCoroutine(Vib());
            }
        }
    }


    /// <summary>
    /// Tweens x from 0 to -90° when a down swipe is allowed.
    /// </summary>
    public void RotateDownLowObject()
    {
        if (_stageManager.CheckSwipeIsActivated(Arrow.DOWNARROW))
        {
            if (!_stageManager.Rotating)
            {
                _stageManager.Rotating = true;
                _stageManager.RotationParentTransform.position = StageAnimation.GetCenterPosition(_stageManager.MoveObject.transform);
                _stageManager.RotationParentTransform.rotation = Quaternion.identity;
                _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
                Vector3 firstRotEuler = _stageManager.RotationParentTransform.rotation.eulerAngles;
                float first = _stageManager.RotationParentTransform.rotation.eulerAngles.y;
                DOTween.To(() => first, (float val) =>
                {
                    _stageManager.RotationParentTransform.rotation
                       = Quaternion.Euler(val, firstRotEuler.y, firstRotEuler.z);
                }, -90f, 0.18f)
                    .SetEase(GacchankoInputManager.Instance.rotateCurve)
                    .OnComplete(() => RotateCallBack());
                StartCoroutine(Vib());
            }
        }
    }

    /// <summary>
    /// The diagonal turns check Arrow.ANY rather than one direction. This one tweens z to -90°.
    /// </summary>
    public void RotateTaosuObjectMigiShita()
    {
        if (_stageManager.CheckSwipeIsActivated(Arrow.ANY))
        {
            if (!_stageManager.Rotating)
            {
                _stageManager.Rotating = true;
                _stageManager.RotationParentTransform.position = StageAnimation.GetCenterPosition(_stageManager.MoveObject.transform);
                _stageManager.RotationParentTransform.rotation = Quaternion.identity;
                _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
                Vector3 firstRotEuler = _stageManager.RotationParentTransform.rotation.eulerAngles;
                float first = _stageManager.RotationParentTransform.rotation.eulerAngles.z;
                DOTween.To(() => first, (float val) =>
                {
                    _stageManager.RotationParentTransform.rotation
                       = Quaternion.Euler(firstRotEuler.x, firstRotEuler.y, val);
                }, -90f, 0.18f)
                    .SetEase(GacchankoInputManager.Instance.rotateCurve)
                    .OnComplete(() => RotateCallBack());

                StartCoroutine(Vib());
            }
        }
    }


    /// <summary>
    /// Tweens z to +90° after the Arrow.ANY check.
    /// </summary>
    public void RotateTaosuObjectHidariUe()
    {
        if (_stageManager.CheckSwipeIsActivated(Arrow.ANY))
        {
            if (!_stageManager.Rotating)
            {
                _stageManager.Rotating = true;
                _stageManager.RotationParentTransform.position = StageAnimation.GetCenterPosition(_stageManager.MoveObject.transform);
                _stageManager.RotationParentTransform.rotation = Quaternion.identity;
                _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
                Vector3 firstRotEuler = _stageManager.RotationParentTransform.rotation.eulerAngles;
                float first = _stageManager.RotationParentTransform.rotation.eulerAngles.z;
                DOTween.To(() => first, (float val) =>
                {
                    _stageManager.RotationParentTransform.rotation
                       = Quaternion.Euler(firstRotEuler.x, firstRotEuler.y, val);
                }, 90f, 0.18f)
                    .SetEase(GacchankoInputManager.Instance.rotateCurve)
                    .OnComplete(() => RotateCallBack());
                StartCoroutine(Vib());
            }
        }
    }


    /// <summary>
    /// Uses MoveObject's current centre. After a drop, that is the newly selected piece.
    /// </summary>
    private void SetCurrentCenterPos()
    {
        currentLowObjectCenterPosition = StageAnimation.GetCenterPosition(_stageManager.MoveObject.transform);
    }

    /// <summary>
    /// Counts frame time while the timer is on. Because TryGacchanko turns the timer off, it fires
    /// once per ready signal.
    /// </summary>
    void Update()
    {
        if (timerON)
        {
            gacchankoTimer += Time.deltaTime;

            if (gacchankoTimer > Values.gacchankoWaitTime)
            {
                TryGacchanko();
            }
        }
    }

    /// <summary>
    /// Restarts the countdown from zero.
    /// </summary>
    public void ReadyCallBack()
    {
        gacchankoTimer = 0;
        timerON = true;
    }

    /// <summary>
    /// Stops the countdown and clears it, so the next ready signal starts from zero.
    /// </summary>
    public void NOTReadyCallBack()
    {
        gacchankoTimer = 0;
        timerON = false;
    }

    /// <summary>
    /// Stops the timer and then starts Gacchanko only if the stage is still playing and not
    /// cleared. The lower stack is moved under the stage transform first, and the coroutine handle
    /// is kept for the clear branch of Gacchanko.
    /// </summary>
    public void TryGacchanko()
    {
        gacchankoTimer = 0;
        timerON = false;
        if (!_stageManager.cleared && _stageManager.playing)
        {
            _stageManager.SetParentOfLowObjectAsStageTransform();
            _stageManager.Coroutine = StartCoroutine(Gacchanko());
        }
    }


    /// <summary>
    /// Turns the piece about axis around currentLowObjectCenterPosition by 15° per frame after a
    /// 0.13 s pause. The last step is trimmed: for target 100, six frames reach 90, the seventh
    /// step would give 105, so it becomes 10. The loop stops early if playing goes false, and
    /// onRotFinish is still invoked.
    /// </summary>
    IEnumerator RotateObjectWithAxis(float target, Vector3 axis, float angleSpeed = 10f)
    {
        float angleSign = Mathf.Sign(target);
        VibrationManager.Instance.Vibrate(VibrationManager.VibrationType.ImpactLight);
        _stageManager.Rotating = true;
        _stageManager.RotationParentTransform.position = StageAnimation.GetCenterPosition(_stageManager.MoveObject.transform);
        _stageManager.RotationParentTransform.rotation = Quaternion.identity;
        _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
        float sumAngle = 0;
        yield return new WaitForSeconds(0.13f);
        // Multiplying by the sign of target lets one condition serve both positive and negative
        // targets.
        while (sumAngle * angleSign < target * angleSign && _stageManager.playing)
        {
            float cubeAngle = 15f * angleSign;
            sumAngle += cubeAngle;
            if (sumAngle * angleSign > target * angleSign)
            {
                cubeAngle -= angleSign * (sumAngle - target);
            }
            _stageManager.RotationParentTransform.transform.RotateAround(
                currentLowObjectCenterPosition, axis, cubeAngle);
            yield return null;
        }
        _stageManager.onRotFinish.Invoke();
    }

    /// <summary>
    /// Turns the whole stack by angleSpeed degrees per frame about axis through centerPos. For
    /// example, target 90 with the default 10 takes nine frames.
    /// </summary>
    IEnumerator RotateLowObjectWithAxis(float target, Vector3 axis, Vector3 centerPos, float angleSpeed = 10f)
    {

        float angleSign = Mathf.Sign(target);
        // The rotation parent is placed at the stack's own position, but RotateAround uses
        // centerPos as the pivot.
        _stageManager.RotationParentTransform.position = _stageManager.LowObjectParent.transform.position;
        _stageManager.RotationParentTransform.rotation = Quaternion.identity;
        _stageManager.LowObjectParent.transform.parent = _stageManager.RotationParentTransform;

        float sumAngle = 0;
        while (sumAngle * angleSign < target * angleSign)
        {
            float cubeAngle = angleSpeed * angleSign;
            sumAngle += cubeAngle;
            if (sumAngle * angleSign > target * angleSign)
            {
                cubeAngle -= angleSign * (sumAngle - target);
            }
            _stageManager.RotationParentTransform.transform.RotateAround(
                centerPos, axis, cubeAngle);
            yield return null;
        }

        // The stack is detached to this component's parent. tmpPos is then its new position plus
        // FirstObjectPos.
        _stageManager.LowObjectParent.transform.parent = transform.parent;
        tmpPos = _stageManager.LowObjectParent.transform.position + _stageManager.FirstObjectPos;
    }

    /// <summary>
    /// Turns the piece about Vector3.left by 90° per frame, trimming the last step. For example, a
    /// target of 180 takes two frames.
    /// </summary>
    IEnumerator RotateObjectYAxis(float target)
    {
        VibrationManager.Instance.Vibrate(VibrationManager.VibrationType.ImpactLight);
        _stageManager.Rotating = true;
        _stageManager.RotationParentTransform.position = StageAnimation.GetCenterPosition(_stageManager.MoveObject.transform);
        _stageManager.RotationParentTransform.rotation = Quaternion.identity;
        _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
        float sumAngle = 0;
        while (sumAngle < target)
        {
            float cubeAngle = 90f;
            sumAngle += cubeAngle;
            if (sumAngle > target)
            {
                cubeAngle -= sumAngle - target;
            }
            _stageManager.RotationParentTransform.transform.RotateAround(currentLowObjectCenterPosition, Vector3.left, cubeAngle);
            yield return null;
        }
        _stageManager.onRotFinish.Invoke();
    }


    /// <summary>
    /// Over a 0.18 s tween, each setter call turns the piece about world up by amount / 0.18 around
    /// the pivot. For example, an amount of 90 gives 500° per call. onRotFinish runs on completion.
    /// </summary>
    private void XAxisRotateAroundCenter(float amount)
    {
        gacchankoTimer = 0;

        VibrationManager.Instance.Vibrate(VibrationManager.VibrationType.ImpactLight);
        _stageManager.Rotating = true;
        _stageManager.RotationParentTransform.position = StageAnimation.GetCenterPosition(_stageManager.MoveObject.transform);
        _stageManager.RotationParentTransform.rotation = Quaternion.identity;
        _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
        float before = _stageManager.RotationParentTransform.rotation.eulerAngles.y;
        float anglePerOneFrame = amount / 0.18f;
        DOTween.To(() => before, (float a) => _stageManager.RotationParentTransform.transform.RotateAround(currentLowObjectCenterPosition, Vector3.up, anglePerOneFrame), 0.18f, 0.18f)
            .OnComplete(() => _stageManager.onRotFinish.Invoke());
    }

    /// <summary>
    /// Matches XAxisRotateAroundCenter but turns about Vector3.left.
    /// </summary>
    private void YAxisRotateAroundCenter(float amount)
    {
        gacchankoTimer = 0;
        VibrationManager.Instance.Vibrate(VibrationManager.VibrationType.ImpactLight);
        _stageManager.Rotating = true;
        _stageManager.RotationParentTransform.position = StageAnimation.GetCenterPosition(_stageManager.MoveObject.transform);
        _stageManager.RotationParentTransform.rotation = Quaternion.identity;
        _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;

        float before = _stageManager.RotationParentTransform.rotation.eulerAngles.y;
        float anglePerOneFrame = amount / 0.18f;
        DOTween.To(() => before, (float a) => _stageManager.RotationParentTransform.transform.RotateAround(currentLowObjectCenterPosition, Vector3.left, anglePerOneFrame), 0.18f, 0.18f)
            .OnComplete(() => _stageManager.onRotFinish.Invoke());
    }

    /// <summary>
    /// Called on every onRotFinish. It reads MoveObject's world Euler angles and rounds each one to
    /// a multiple of 90° into convertedRot.
    /// </summary>
    private void Appropreate()
    {
        var currentRot = _stageManager.MoveObject.transform.eulerAngles;
        var roundedX = Get90RoundAngle(currentRot.x);
        var roundedY = Get90RoundAngle(currentRot.y);
        var roundedZ = Get90RoundAngle(currentRot.z);
        var convertedRot = Quaternion.Euler(roundedX, roundedY, roundedZ);
    }

    /// <summary>
    /// Rounds to the nearest multiple of 90, with ties rounding up. For 130: quarters 1.444, floor
    /// 1, remainder 0.444, result 90. For 150: remainder 0.667, result 180. Transform.eulerAngles
    /// gives values from 0 to 360, so the inputs here are never negative.
    /// </summary>
    private float Get90RoundAngle(float val)
    {
        var quarters = val / 90f;
        var sign = Mathf.Sign(quarters);
        int floor = Mathf.Abs(Mathf.FloorToInt(quarters));
        var remainder = Mathf.Abs(quarters) - floor;
        if (remainder < 0.5f)
        {
            // Logs each input together with its rounded result.
            UnityEngine.Debug.Log(val.ToString() + "," + (floor * sign * 90).ToString());
            return floor * sign * 90;
        }
        else
        {
            UnityEngine.Debug.Log(val.ToString() + "," + ((floor + 1) * sign * 90).ToString());
            return (floor + 1) * sign * 90;
        }
    }

}
