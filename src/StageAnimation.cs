/*
 * Animates a puzzle stage whose state lives in a `_StageManager` on the same GameObject. Six swipe
 * events from `GacchankoInputManager` each turn the stage's `MoveObject` 90 degrees about one
 * axis: the object is parented under `RotationParentTransform`, and that pivot is tweened.
 * `Gacchanko` runs the merge sequence. `GamePausePhase` freezes input, then tweens slide the
 * pieces together while `AfterGacchankoEfect` times vibration, light, sound and particles against
 * the same `katiSec` duration. Finally the merged piece is parented, a clear is checked and the
 * stage is reset for the next piece. `GetCenterPosition` supplies the world-space bounds center
 * used as the pivot when pausing.
 */
using System.Collections;
using DG.Tweening;
using HyperCasual;
using HyperCasual.Vibration;
using SolroTix;
using TRC;
using UnityEngine;


/// <summary>
/// Needs a `_StageManager` on the same GameObject; subclasses may override `Gacchanko` to change
/// the merge sequence.
/// </summary>
public  abstract class StageAnimation : MonoBehaviour
{
    /// <summary>
    /// Looked up in `Awake`; Unity's `GetComponent` returns null when the component is absent, and
    /// every member below then dereferences it.
    /// </summary>
    protected _StageManager _stageManager;

    protected bool movingBlock;

    
    /// <summary>
    /// `Awake` runs before `Start`, so the manager is resolved before any swipe listener can fire.
    /// </summary>
    protected void Awake() {
        _stageManager = this.gameObject.GetComponent<_StageManager>();
    }

    protected void Start() {
        // Mapping: right and left swipes turn about Y, up and down about X, and the two diagonal
        // swipes about Z.
        GacchankoInputManager.Instance.onRightSwipe.AddListener(RotateRightLowObject);
        GacchankoInputManager.Instance.onLeftSwipe.AddListener(RotateLeftLowObject);
        GacchankoInputManager.Instance.onDownSwipe.AddListener(RotateDownLowObject);
        GacchankoInputManager.Instance.onUpSwipe.AddListener(RotateUpLowObject);
        GacchankoInputManager.Instance.onHidariUeSwipe.AddListener(RotateTaosuObjectHidariUe);
        GacchankoInputManager.Instance.onMigiShitaSwipe.AddListener(RotateTaosuObjectMigiShita);
    }
    
    /// <summary>
    /// Used both for the camera move and for the wait before `GacchankoEndReset`, so the camera
    /// tween finishes before the reset.
    /// </summary>
    protected static readonly float moveSec = 0.4f;
    /// <summary>
    /// Duration of both merge slide tweens; `AfterGacchankoEfect` splits it 0.4/0.35/0.25, that is
    /// 0.248 + 0.217 + 0.155 = 0.62 s, so its last effects land as the slide ends.
    /// </summary>
    protected static readonly float katiSec = 0.62f;
    
    /// <summary>
    /// Sets `Rotating` true and disables touch so every swipe handler ignores input, then snaps the
    /// object to its target rotation before the merge.
    /// </summary>
    protected IEnumerator GamePausePhase() {
        _stageManager.onGacchankoCoroutineStart.Invoke();
        if (_stageManager.JudgeClearTheGame()) {
            _stageManager.onTutorialEnd.Invoke();
        }
        GacchankoInputManager.Instance.CanTouch = false;
        _stageManager.playing = false;
        _stageManager.Rotating = true;
        if (_stageManager.JudgeClearTheGame()) {
            _stageManager.cleared = true;
        }
        
        
        // Unlike the swipe rotations, the pivot here sits on the combined bounds center rather
        // than on the object's own origin.
        _stageManager.RotationParentTransform.position = GetCenterPosition(_stageManager.MoveObject.transform);
        _stageManager.RotationParentTransform.rotation = Quaternion.identity;
        _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;

        _stageManager.RotationParentTransform.DOMoveY(_stageManager.RotationParentTransform.position.y+0.1f,0.2f).SetEase(Ease.InOutSine);
        _stageManager.MoveObject.transform.parent = _stageManager.transform;
        // Turns to `TargetQuaternion` over 0.1 s; `OnComplete` reassigns the exact rotation so no
        // tween rounding remains.
        _stageManager.MoveObject.transform.DORotate(_stageManager.TargetQuaternion.eulerAngles, 0.1f).OnComplete(() => {
            _stageManager.MoveObject.transform.rotation = Quaternion.Euler(_stageManager.TargetQuaternion.eulerAngles);
        });
        // 0.28 s outlasts both the 0.1 s rotation and the 0.2 s lift tween before the surface
        // light is switched off.
        yield return new WaitForSeconds(0.28f);
        _stageManager.TurnOffTheBlockSurfaceLight();
        yield return null;
    }
    
    /// <summary>
    /// Clear feedback: sound, light vibration, clear event and glow. Touch is re-enabled, then the
    /// caller waits 1 s because it yields on this coroutine.
    /// </summary>
    protected IEnumerator ClearShori() {
        SoundPlayer.PlayCombineSEClear();
        SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactLight);
        _stageManager.onGameClear.Invoke();
        _stageManager.StageClearBlight();
        GacchankoInputManager.Instance.CanTouch = true;
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Requires the manager to allow this arrow and no rotation in progress; setting `Rotating`
    /// first blocks any other swipe until it is cleared elsewhere.
    /// </summary>
    public void RotateRightLowObject() {
        if (_stageManager.CheckSwipeIsActivated(Arrow.RIGHTARROW) && !_stageManager.Rotating) {
            _stageManager.Rotating = true;
            _stageManager.RotationParentTransform.position = _stageManager.MoveObject.transform.position;
            _stageManager.RotationParentTransform.rotation = Quaternion.identity;
            _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
            // After the reset to identity this reads 0, so the tween runs from 0 to -90 degrees
            // about Y.
            float firstY = _stageManager.RotationParentTransform.rotation.eulerAngles.x;
            Vector3 firstRotEuler = _stageManager.RotationParentTransform.rotation.eulerAngles;
            // The setter rebuilds the rotation from Euler angles on every step, so the pivot turns
            // through each intermediate angle over 0.18 s with `rotateCurve` easing.
            DOTween.To(() => firstY, (float val) => {
                _stageManager.RotationParentTransform.rotation = Quaternion.Euler(firstRotEuler.x,val, firstRotEuler.z);
            },-90,0.18f).SetEase(GacchankoInputManager.Instance.rotateCurve).OnComplete(() => { RotateCallBack();});
            // Heavy vibration fires about 0.027 s into the turn; the light one follows in
            // `RotateCallBack` when the tween completes.
            StartCoroutine(Vib());
        }
    }

    /// <summary>
    /// Same as the right turn but to +90 about Y; completion is attached to a sequence that wraps
    /// the tween instead of to the tween itself.
    /// </summary>
    public void RotateLeftLowObject() {
        if (_stageManager.CheckSwipeIsActivated(Arrow.LEFTARROW) && !_stageManager.Rotating) {
            _stageManager.Rotating = true;
            _stageManager.RotationParentTransform.position = _stageManager.MoveObject.transform.position;
            _stageManager.RotationParentTransform.rotation = Quaternion.identity;
            _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
            float firstY = _stageManager.RotationParentTransform.rotation.eulerAngles.x;
            Vector3 firstRotEuler = _stageManager.RotationParentTransform.rotation.eulerAngles;

            Tween rotateTween = DOTween.To(() => firstY, (float val) => {
                _stageManager.RotationParentTransform.rotation = Quaternion.Euler(firstRotEuler.x, val, firstRotEuler.z);
            },90,0.18f).SetEase(GacchankoInputManager.Instance.rotateCurve);

            Sequence rotateSequence = DOTween.Sequence().Append(
            rotateTween ).OnComplete(() => {RotateCallBack();});
            StartCoroutine(Vib());
            rotateSequence.Play();

        }
    }

    /// <summary>
    /// Applies the end state of a left turn instantly, with no swipe check and no tween, and raises
    /// `onRotFinish` at once.
    /// </summary>
    public void RotateLeftResult() {
        _stageManager.Rotating = true;
        _stageManager.RotationParentTransform.position = _stageManager.MoveObject.transform.position;
        _stageManager.RotationParentTransform.rotation = Quaternion.identity;
        _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
        Vector3 firstRotEuler = _stageManager.RotationParentTransform.rotation.eulerAngles;
        _stageManager.RotationParentTransform.rotation = Quaternion.Euler(firstRotEuler.x,90, firstRotEuler.z);

        _stageManager.onRotFinish.Invoke();
    }
    
    /// <summary>
    /// Instant counterpart of `RotateDownLowObject`: X is set straight to -90.
    /// </summary>
    public void RotateDownResult() {
        _stageManager.Rotating = true;
        _stageManager.RotationParentTransform.position = _stageManager.MoveObject.transform.position;
        _stageManager.RotationParentTransform.rotation = Quaternion.identity;
        _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
        Vector3 firstRotEuler = _stageManager.RotationParentTransform.rotation.eulerAngles;
        _stageManager.RotationParentTransform.rotation = Quaternion.Euler(-90,firstRotEuler.y, firstRotEuler.z);

        _stageManager.onRotFinish.Invoke();
    }
    
    /// <summary>
    /// Delays the heavy vibration slightly so it lands just after the turn starts.
    /// </summary>
    protected IEnumerator Vib() {
        yield return new WaitForSeconds(0.027000003f);
        SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactHeavy);
    }
    
    
    /// <summary>
    /// Turns +90 about X; `firstX` reads the Y angle, which is 0 after the reset, so the tween
    /// starts at 0.
    /// </summary>
    public void RotateUpLowObject() {
        if (_stageManager.CheckSwipeIsActivated(Arrow.UPARROW) && !_stageManager.Rotating) {
            _stageManager.Rotating = true;
            _stageManager.RotationParentTransform.position = _stageManager.MoveObject.transform.position;
            _stageManager.RotationParentTransform.rotation = Quaternion.identity;
            _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
            float firstX = _stageManager.RotationParentTransform.rotation.eulerAngles.y;
            Vector3 firstRotEuler = _stageManager.RotationParentTransform.rotation.eulerAngles;
            DOTween.To(() => firstX, (float val) => {
                _stageManager.RotationParentTransform.rotation = Quaternion.Euler(val,firstRotEuler.y, firstRotEuler.z);
            },90,0.18f).SetEase(GacchankoInputManager.Instance.rotateCurve).OnComplete(() => { RotateCallBack();});
            StartCoroutine(Vib());
        }
    }
    
    /// <summary>
    /// Turns -90 about X from 0, mirroring `RotateUpLowObject`.
    /// </summary>
    public void RotateDownLowObject() {
        if (_stageManager.CheckSwipeIsActivated(Arrow.DOWNARROW) && !_stageManager.Rotating) {
            _stageManager.Rotating = true;
            _stageManager.RotationParentTransform.position = _stageManager.MoveObject.transform.position;
            _stageManager.RotationParentTransform.rotation = Quaternion.identity;
            _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
            float firstX = _stageManager.RotationParentTransform.rotation.eulerAngles.y;
            Vector3 firstRotEuler = _stageManager.RotationParentTransform.rotation.eulerAngles;
            DOTween.To(() => firstX, (float val) => {
                _stageManager.RotationParentTransform.rotation = Quaternion.Euler(val,firstRotEuler.y, firstRotEuler.z);
            },-90,0.18f).SetEase(GacchankoInputManager.Instance.rotateCurve).OnComplete(() => { RotateCallBack();});
            StartCoroutine(Vib());
        }
    }
    
    
    /// <summary>
    /// Checked against `Arrow.ANY` rather than one direction; turns -90 about Z.
    /// </summary>
    public void RotateTaosuObjectMigiShita() {
        if (_stageManager.CheckSwipeIsActivated(Arrow.ANY) && !_stageManager.Rotating) {
            _stageManager.Rotating = true;
            _stageManager.RotationParentTransform.position = _stageManager.MoveObject.transform.position;
            _stageManager.RotationParentTransform.rotation = Quaternion.identity;
            _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
            float firstZ = _stageManager.RotationParentTransform.rotation.eulerAngles.z;
            Vector3 firstRotEuler = _stageManager.RotationParentTransform.rotation.eulerAngles;
            DOTween.To(() => firstZ, (float val) => {
                _stageManager.RotationParentTransform.rotation = Quaternion.Euler(firstRotEuler.x, firstRotEuler.y,val);
            },-90,0.18f).SetEase(GacchankoInputManager.Instance.rotateCurve).OnComplete(() => { RotateCallBack();});
            StartCoroutine(Vib());
        }
    }
    
    
    /// <summary>
    /// Turns +90 about Z; otherwise identical to `RotateTaosuObjectMigiShita`.
    /// </summary>
    public void RotateTaosuObjectHidariUe() {
        if (_stageManager.CheckSwipeIsActivated(Arrow.ANY) && !_stageManager.Rotating) {
            _stageManager.Rotating = true;
            _stageManager.RotationParentTransform.position = _stageManager.MoveObject.transform.position;
            _stageManager.RotationParentTransform.rotation = Quaternion.identity;
            _stageManager.MoveObject.transform.parent = _stageManager.RotationParentTransform;
            float firstZ = _stageManager.RotationParentTransform.rotation.eulerAngles.z;
            Vector3 firstRotEuler = _stageManager.RotationParentTransform.rotation.eulerAngles;
            DOTween.To(() => firstZ, (float val) => {
                _stageManager.RotationParentTransform.rotation = Quaternion.Euler(firstRotEuler.x, firstRotEuler.y,val);
            },90,0.18f).SetEase(GacchankoInputManager.Instance.rotateCurve).OnComplete(() => { RotateCallBack();});
            StartCoroutine(Vib());
        }
    }

    /// <summary>
    /// Shared completion for every animated turn; listeners of `onRotFinish` react once the pivot
    /// has reached its final angle.
    /// </summary>
    protected void RotateCallBack() {
        _stageManager.onRotFinish.Invoke();
        SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactLight);
    }
    
    
    /// <summary>
    /// Delays are measured from when the merge tweens started, so the medium vibration lands at
    /// 0.465 s and the light, particles and heavy vibration at 0.62 s.
    /// </summary>
    protected IEnumerator AfterGacchankoEfect() {
        yield return new WaitForSeconds(katiSec*0.4f);
        yield return new WaitForSeconds(katiSec*0.35f);
        SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactMedium);
        yield return new WaitForSeconds(katiSec*0.25f);
        _stageManager.TurnOnTheLight();
        // The not-clear sound plays only when the stage isn't cleared; a cleared stage gets its
        // sound in `ClearShori` instead.
        if (!_stageManager.JudgeClearTheGame()) {
            SoundPlayer.PlayCombineSENotClear();
        }
        
        _stageManager.PlayGacchankoParticle();

        SettingsObject<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.ImpactHeavy);
    }

    /// <summary>
    /// Skipped entirely while `Rotating` is true, so a merge can't start in the middle of a swipe
    /// turn.
    /// </summary>
    public virtual IEnumerator Gacchanko() {

        if (!_stageManager.Rotating) {
            // Yielding on `StartCoroutine` makes this coroutine wait until the pause phase has
            // finished.
            yield return StartCoroutine(GamePausePhase());
            //ここでオブジェクトをくっつける！！

            _stageManager.MoveObject.transform.rotation = _stageManager.TargetQuaternion;
            // Both slides use `katiSec` and `margeCurve`: the up object moves to the answer
            // position while `MoveObject` moves to the world origin.
            _stageManager.CurrentUpObject.transform.DOMove(_stageManager.GetCurrentAnswerPos(), katiSec)
                .SetEase(GacchankoInputManager.Instance.margeCurve);
            _stageManager.MoveObject.transform.DOMove(Vector3.zero, katiSec)
                .SetEase(GacchankoInputManager.Instance.margeCurve);
            yield return StartCoroutine(AfterGacchankoEfect());
            
            //持ち物たちを親子付けする
            _stageManager.CurrentUpObject.transform.position = _stageManager.GetCurrentAnswerPos();
            // The position is snapped first so tween drift doesn't offset the attached piece;
            // after parenting it moves with `MoveObject` in later turns.
            _stageManager.CurrentUpObject.transform.parent = _stageManager.MoveObject.transform;
            
            yield return new WaitForSeconds(0.05f);
            
            // Punch of 0.3 on each axis over 0.4 s with vibrato 10 and elasticity 1.
            _stageManager.MoveObject.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.4f, 10, 1f);
            
            //くっつき終わったら攻略を確認する
            if (_stageManager.JudgeClearTheGame()) {
                // On a clear the piece goes under `LowObjectParent` instead, `ClearShori` is
                // awaited, and the coroutine stored in the manager's `Coroutine` handle is
                // stopped.
                _stageManager.CurrentUpObject.transform.parent = _stageManager.LowObjectParent.transform;
                yield return StartCoroutine(ClearShori());
                StopCoroutine(_stageManager.Coroutine);
            }
            
            // `CurrentNum` is advanced before the next up object is fetched below.
            _stageManager.CurrentNum++;
            yield return new WaitForSeconds(0.04f);
            // The camera tween lasts `moveSec`, matching the `moveSec` wait before the reset.
            ResetCamera(Camera.main.transform);
            _stageManager.TurnOffTheLight();

            _stageManager.CurrentUpObject = _stageManager.GetCurrentUpObject();
            yield return new WaitForSeconds(moveSec);
            _stageManager.GacchankoEndReset(Vector3.zero);
            GacchankoCoroutineFinish();

            
        }
        
        
    }

    protected void ResetCamera(Transform cameraTrs) {
        cameraTrs.DOMove(_stageManager.GetCameraMoveVector3(), moveSec);
    }
    
    
    /// <summary>
    /// Checks readiness against the current `MoveObject` transform, then raises the end event so
    /// listeners see the finished state.
    /// </summary>
    protected void GacchankoCoroutineFinish() {
        _stageManager.CheckGacchankoReady(_stageManager.MoveObject.transform);
        _stageManager.onGacchankoCoroutineEnd.Invoke();
    }
    
    
    //作った一つの成果物のcenterを出す。
    public static Vector3 GetCenterPosition(Transform target)
    {
        // The `true` argument includes inactive children, so hidden parts still count toward the
        // bounds.
        Collider[] colArray = target.GetComponentsInChildren<Collider>(true);
        Renderer[] rendArray = target.GetComponentsInChildren<Renderer>(true);
        // With neither colliders nor renderers there is nothing to measure, so the transform's own
        // position is returned.
        if(colArray.Length==0&&rendArray.Length==0){
            return target.position;
        }
        // The first bounds seed min and max directly; starting from zero would stretch the box to
        // include the origin.
        bool firstFlag = false;
        Vector3 vecMin = Vector3.zero;
        Vector3 vecMax = Vector3.zero;
         
        for(int i=0; i<colArray.Length; i++) {
            Bounds bounds = colArray[i].bounds;
            Vector3 vecCenter = bounds.center;
            // Half the size is the bounds' extents, giving each axis its minimum at center minus
            // extents and its maximum at center plus extents.
            Vector3 vecExtents = bounds.size / 2;
            if (!firstFlag)
            {
                vecMin.x = vecCenter.x - vecExtents.x;
                vecMin.y = vecCenter.y - vecExtents.y;
                vecMin.z = vecCenter.z - vecExtents.z;
                vecMax.x = vecCenter.x + vecExtents.x;
                vecMax.y = vecCenter.y + vecExtents.y;
                vecMax.z = vecCenter.z + vecExtents.z;
                 
                firstFlag = true;
            } 
            else 
            {
                if(vecMin.x > vecCenter.x - vecExtents.x) {
                    vecMin.x = vecCenter.x - vecExtents.x;
                }
                if(vecMin.y > vecCenter.y - vecExtents.y) {
                    vecMin.y = vecCenter.y - vecExtents.y;
                }
                if(vecMin.z > vecCenter.z - vecExtents.z) {
                    vecMin.z = vecCenter.z - vecExtents.z;
                }
                if(vecMax.x < vecCenter.x + vecExtents.x) {
                    vecMax.x = vecCenter.x + vecExtents.x;
                }
                if(vecMax.y < vecCenter.y + vecExtents.y) {
                    vecMax.y = vecCenter.y + vecExtents.y;
                }
                if(vecMax.z < vecCenter.z + vecExtents.z) {
                    vecMax.z = vecCenter.z + vecExtents.z;
                }
            }
        }
        // Renderer bounds widen the same box the colliders built, so the result covers both.
        for(int i=0; i<rendArray.Length; i++) {
            Bounds bounds = rendArray[i].bounds;
            Vector3 vecCenter = bounds.center;
            Vector3 vecExtents = bounds.size / 2;
            if(!firstFlag)
            {
                vecMin.x = vecCenter.x - vecExtents.x;
                vecMin.y = vecCenter.y - vecExtents.y;
                vecMin.z = vecCenter.z - vecExtents.z;
                vecMax.x = vecCenter.x + vecExtents.x;
                vecMax.y = vecCenter.y + vecExtents.y;
                vecMax.z = vecCenter.z + vecExtents.z;
                firstFlag = true;
            } 
            else 
            {
                if(vecMin.x > vecCenter.x - vecExtents.x) {
                    vecMin.x = vecCenter.x - vecExtents.x;
                }
                if(vecMin.y > vecCenter.y - vecExtents.y) {
                    vecMin.y = vecCenter.y - vecExtents.y;
                }
                if(vecMin.z > vecCenter.z - vecExtents.z) {
                    vecMin.z = vecCenter.z - vecExtents.z;
                }
                if(vecMax.x < vecCenter.x + vecExtents.x) {
                    vecMax.x = vecCenter.x + vecExtents.x;
                }
                if(vecMax.y < vecCenter.y + vecExtents.y) {
                    vecMax.y = vecCenter.y + vecExtents.y;
                }
                if(vecMax.z < vecCenter.z + vecExtents.z) {
                    vecMax.z = vecCenter.z + vecExtents.z;
                }
            }
        }
        // Midpoint of the merged box: a collider spanning x 0 to 2 and a renderer spanning x 1 to
        // 4 give min 0 and max 4, so center x is 2.
        return (vecMax + vecMin) / 2; 
    }
}
