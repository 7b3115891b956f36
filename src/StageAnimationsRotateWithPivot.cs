/*
 * Runs one drop step as a coroutine. The moving object is set to the target rotation and lifted
 * while the low group drops. Both then glide to their answer spots and the upper object joins the
 * low group. After that the stage either plays the clear sequence, or turns the group, moves it on
 * and makes the next upper object the one to move. Timing uses a fixed 0.16 second back-off plus
 * the inherited katiSec and moveSec.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using HyperCasual;
using HyperCasual.Vibration;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class StageAnimationsRotateWithPivot: StageAnimationsA {

	public override IEnumerator Gacchanko () {
		float backSec = 0.16f;

		// A step started while a rotation is in progress ends at once and changes nothing.
		if (_stageManager.Rotating) { yield break; }
		GamePausePhase ();
		yield return StartCoroutine (GamePausePhase ());

		//消す
		_stageManager.TurnOffTheBlockSurfaceLight ();

		//回転させる。
		_stageManager.MoveObject.transform.rotation = _stageManager.TargetQuaternion;

		//取る
		_stageManager.LowObjectParent.transform.DOMove (_stageManager.LowObjectParent.transform.position + new Vector3 (0f, -1.2f, 0f), backSec).SetEase (Ease.OutBack);
		//入れる
		_stageManager.MoveObject.transform.DOMove (_stageManager.MoveObject.transform.position + new Vector3 (0f, 1.3f, 0f), backSec).SetEase (Ease.OutBack);

		// Waits for both back-off tweens, which share backSec, before reading the moving object's
		// raised position.
		yield return new WaitForSeconds (backSec);
		//Tween設定
		Vector3 moveTrsPos = _stageManager.MoveObject.transform.position;
		// Keeps the moving object's x and z and sets its height to 0. The same point is later used
		// to place CurrentUpObject.
		Vector3 ansPos = new Vector3 (moveTrsPos.x, 0f, moveTrsPos.z);

		_stageManager.MoveObject.transform.DOMove (ansPos, katiSec).SetEase (Ease.OutExpo);
		_stageManager.LowObjectParent.transform.DOMove (_stageManager.GetCurrentAnswerPos (), katiSec).SetEase (Ease.OutExpo);
		// Only a fifth of katiSec passes before the after-effect starts, so the glide tweens are
		// still running when it begins.
		yield return new WaitForSeconds (katiSec * 0.2f);

		yield return StartCoroutine (AfterGacchankoEfect());



		//まずは回転開始 --------------------
		_stageManager.CurrentUpObject.transform.position = ansPos;
		// Once parented to the low group, the upper object is carried by the later punch, rotate
		// and move tweens.
		_stageManager.CurrentUpObject.transform.parent = _stageManager.LowObjectParent.transform;

		SettingsObject<VibrationManager>.Instance.Vibrate (VibrationManager.VibrationType.ImpactHeavy);

		// On a clear with a finish object, every child of the low group, the upper object
		// included, is hidden. The finish object is then shown inside the group.
		if (_stageManager.FinishObject != null && _stageManager.JudgeClearTheGame ()) {

			_stageManager.CurrentUpObject.transform.parent = _stageManager.LowObjectParent.transform;
			foreach (Transform childTransform in _stageManager.LowObjectParent.transform) {
				childTransform.gameObject.SetActive (false);
			}

			if (_stageManager.FinishObject != null) {
				_stageManager.FinishObject.transform.parent = _stageManager.LowObjectParent.transform;
				_stageManager.FinishObject.SetActive (true);
			}
		}

		_stageManager.LowObjectParent.transform.DOPunchScale (new Vector3 (0.2f, 0.2f, 0.2f), 0.4f, 8, 1);
		//演出入る
		if (_stageManager.JudgeClearTheGame ()) {
			_stageManager.CurrentUpObject.transform.parent = _stageManager.LowObjectParent.transform;
			yield return StartCoroutine (ClearShori ());
			// Stops the handle stored by TryGacchanko, which is this sequence when it was started
			// there. It halts at its next wait and does not reach the next-object steps.
			StopCoroutine (_stageManager.Coroutine);
		}

		yield return new WaitForSeconds (0.15f);

		SettingsObject<VibrationManager>.Instance.Vibrate (VibrationManager.VibrationType.ImpactLight);
		// The counter is raised before the next upper object is fetched near the end of the step.
		_stageManager.CurrentNum++;

		yield return new WaitForSeconds (0.15f);

		_stageManager.GetAxisForLowObjectRotation ();
		_stageManager.GetAngleForLowObjectRotation ();
		RotateLowObject ();


		// The move to the next low position starts only after the turn's moveSec has passed.
		yield return new WaitForSeconds (moveSec);

		//lowObjectを移動させる。
		_stageManager.LowObjectParent.transform.DOMove (_stageManager.GetNextLowPos (), moveSec);

		//---------------------
		_stageManager.TurnOffTheLight ();
		_stageManager.CurrentUpObject = _stageManager.GetCurrentUpObject ();
		// The new upper object becomes MoveObject, so the next step lifts and rotates it.
		_stageManager.MoveObject = _stageManager.CurrentUpObject;





		yield return new WaitForSeconds (moveSec);

		//色々を解除する。

		_stageManager.GacchankoEndReset (Vector3.zero);
		GacchankoCoroutineFinish ();
	}

	private void RotateLowObject () {
		//回転させる。
		Vector3 vec = _stageManager.GetAxisForLowObjectRotation ();
		// DORotate takes the vector as target euler angles, not as an axis.
		_stageManager.LowObjectParent.transform.DORotate (vec, moveSec);
	}
}
