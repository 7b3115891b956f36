/*
 * Drives one stage's animations from swipe and tap input. Each swipe turns the lower object by 90
 * degrees around a pivot with a DOTween tween. A tap without a drag starts the join coroutine once
 * the stage manager has reported a match; otherwise it plays a rejection animation. The rejection
 * records both objects' positions, blocks input and play, pulls the objects apart and then toward
 * each other, and finally shakes them and returns them to the recorded positions before input is
 * allowed again.
 */
using DG.Tweening;
using HyperCasual;
using HyperCasual.Vibration;
using SolroTix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageAnimationB : StageAnimation
{
    /// <summary>
    /// Set and cleared only by the stage manager's ready and not-ready events; it decides which
    /// branch a tap takes.
    /// </summary>
    bool gacchankoReady = false;

    /// <summary>
    /// Positions saved at the start of a rejection so the reset can move both objects back to them.
    /// </summary>
    Vector3 upObjPos;
    Vector3 lowObjPos;

    /// <summary>
    /// True from the start of a rejection until its reset ends; a reset can begin only while this
    /// is set.
    /// </summary>
    bool falseAnimation=false;
    /// <summary>
    /// Stops a second reset from starting while one is already running.
    /// </summary>
    bool reseting = false;

    Sequence gacchankoFalseSequence;

    private void Start()
    {
        base.Start();

        gacchankoFalseSequence.Pause();

        // 入力系のセットアップ
        GacchankoInputManager.Instance.onRightSwipe.AddListener(RotateRightLowObject);
        GacchankoInputManager.Instance.onLeftSwipe.AddListener(RotateLeftLowObject);
        GacchankoInputManager.Instance.onUpSwipe.AddListener(RotateUpLowObject);
        GacchankoInputManager.Instance.onDownSwipe.AddListener(RotateDownLowObject);

        GacchankoInputManager.Instance.onNoDragTouchEnd.AddListener(TryGacchanko);

        _stageManager.onGacchankoReady.AddListener(GacchankoReadyCallBack);
        _stageManager.onGacchankoNOTReady.AddListener(GacchankoNotReadyCallBack);
    }

    public void TryGacchanko(Vector2 pos)
    {
        //まだクリアしていない場合
        if (!_stageManager.cleared && _stageManager.playing)
        {
            //違う場合はガッチャンコできないので、間違ったときの動きではじく
            if(!gacchankoReady)
            {
                StartCoroutine(GacchankoFalseAnim());
            }
            else // 合致するのでガッチャンコアニメーション
            {
                // The lower object is reparented to the stage transform before the join coroutine
                // starts. The handle is stored on the stage manager.
                _stageManager.SetParentOfLowObjectAsStageTransform();
                _stageManager.Coroutine = StartCoroutine(Gacchanko());
            }
        }
    }
    private void GacchankoNotReadyCallBack()
    {
        gacchankoReady = false;
    }

    private void GacchankoReadyCallBack()
    {
        gacchankoReady = true;
    }

    private void RotateObject(bool isSideRotation, float amount)
    {
        //回転中じゃなかったら回転する
        if (!_stageManager.Rotating)
        {
            SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactLight);
            _stageManager.Rotating = true;
            // The pivot is placed on the object and set to identity before reparenting, so the
            // object turns about its own position and the starting angles are zero.
            _stageManager.RotationParentTransform.position = _stageManager.MoveObject.transform.position;
            _stageManager.RotationParentTransform.rotation = Quaternion.identity;
            _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
            Vector3 firstRotEuler = _stageManager.RotationParentTransform.rotation.eulerAngles;
            float first = 0f;
            // Side swipes turn about the Y axis and the others about X. Both go from the start
            // value to amount in 0.18 seconds and then raise onRotFinish.
            if(isSideRotation)
            { first = _stageManager.RotationParentTransform.rotation.eulerAngles.x; DOTween.To(() => first, (float val) => { _stageManager.RotationParentTransform.rotation = Quaternion.Euler(firstRotEuler.x, val, firstRotEuler.z); }, amount, 0.18f).OnComplete(() => {
                _stageManager.onRotFinish.Invoke();
            }); }
            else
            { first = _stageManager.RotationParentTransform.rotation.eulerAngles.y; DOTween.To(() => first, (float val) => { _stageManager.RotationParentTransform.rotation = Quaternion.Euler(val, firstRotEuler.y, firstRotEuler.z); }, amount, 0.18f).OnComplete(() => {
                _stageManager.onRotFinish.Invoke();
            }); }
            
        }
    }

    public void RotateRightLowObject()
    {
        RotateObject(true, -90f);
    }
    public void RotateLeftLowObject()
    {
        RotateObject(true, 90f);
    }
    public void RotateUpLowObject()
    {
        RotateObject(false, 90f);
    }
    public void RotateDownLowObject()
    {
        RotateObject(false, -90f);
    }

    /// <summary>
    /// Rounds to the nearest multiple of 90, with halves going away from zero. For example, -135
    /// gives quarters -1.5, floor 1 and remainder 0.5, so the result is -180; 100 gives remainder
    /// about 0.11, so the result is 90.
    /// </summary>
    private float Get90RoundAngle(float val)
    {
        float quarters = val / 90f;
        float sign = Mathf.Sign(quarters);
        int floor=Mathf.FloorToInt(Mathf.Abs(quarters));
        float remainder = Mathf.Abs(quarters) - floor;
        if (remainder < 0.5f)
        {
            Debug.Log(val.ToString() + "," + ((floor) * sign * 90f).ToString());
            return (floor) * sign * 90f;
        }
        Debug.Log(val.ToString() + "," + ((floor + 1) * sign * 90f).ToString());
        return (floor + 1) * sign * 90f;
    }

    public void TriggerEnterCallBack()
    {
        // Both flags must match, so a reset happens only once for each rejection, whichever caller
        // reaches this first.
        if (!reseting && falseAnimation)
        {
            reseting = true;
            gacchankoFalseSequence.Kill();
            StartCoroutine(ResetPosAnim());
        }
    }
    IEnumerator ResetPosAnim()
    {
        float vibSec = 0.2f;
        float ResetSec = 0.3f;
        _stageManager.CurrentUpObject.transform.DOShakePosition(vibSec, 0.5f, 15, 90, false, true);
        _stageManager.MoveObject.transform.DOShakePosition(vibSec, 0.5f, 15, 90, false, true);

        // The 0.2 s shake plus a 0.2 s pause; the move back then takes 0.3 s, followed by a 0.1 s
        // wait before input and play are restored.
        yield return new WaitForSeconds(vibSec+0.2f);

        _stageManager.CurrentUpObject.transform.DOMove(upObjPos, ResetSec).SetEase(Ease.InCubic);
        _stageManager.MoveObject.transform.DOMove(lowObjPos, ResetSec).SetEase(Ease.InCubic);

        yield return new WaitForSeconds(ResetSec+0.1f);

        GacchankoInputManager.Instance.CanTouch = true;
        _stageManager.playing = true;
        reseting = false;
        falseAnimation = false;
        yield break;
    }

    IEnumerator GacchankoFalseAnim()
    {
        float backSec = 0.12f;
        float katiSec = 0.3f;

        // Captured before anything moves, so the reset returns the objects to where the tap found
        // them.
        upObjPos = _stageManager.CurrentUpObject.transform.position;
        lowObjPos = _stageManager.MoveObject.transform.position;

        GacchankoInputManager.Instance.CanTouch = false;
        _stageManager.playing = false;
        falseAnimation = true;

        SoundPlayer.PlayAttractSE();

        yield return new WaitForSeconds(0.2f);

        // The upper object rises 1.25 units and the lower drops 1.3 over 0.12 s. Both then head
        // toward the answer position and the world origin over 0.3 s.
        _stageManager.CurrentUpObject.transform.DOMove(_stageManager.CurrentUpObject.transform.position + new Vector3(0, 1.25f, 0), backSec).SetEase(Ease.OutQuad);
        _stageManager.MoveObject.transform.DOMove(_stageManager.MoveObject.transform.position + new Vector3(0, -1.3f, 0), backSec).SetEase(Ease.OutQuad);


        yield return new WaitForSeconds(backSec);

        gacchankoFalseSequence = DOTween.Sequence()
                                    .Append(_stageManager.CurrentUpObject.transform.DOMove(_stageManager.GetCurrentAnswerPos(), katiSec).SetEase(Ease.InCubic))
                                    .Join(_stageManager.MoveObject.transform.DOMove(Vector3.zero, katiSec).SetEase(Ease.InCubic));
        gacchankoFalseSequence.Restart(true,-1);

        yield return new WaitForSeconds(katiSec);

        // After the approach time the sequence is killed and the reset is requested directly. If a
        // reset is already running, the guard skips this call.
        gacchankoFalseSequence.Kill();
        TriggerEnterCallBack();

        yield break;
    }
}
