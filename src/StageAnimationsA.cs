/*
 * Waits for the stage manager's ready signal and, after a delay, starts the drop sequence on its
 * own. When a rotation finishes, it snaps the moving object's rotation to right angles. The ready
 * event starts a timer and the not-ready event stops it. Once the timer passes
 * Values.gacchankoWaitTime, TryGacchanko clears it. If the stage is still playing and not cleared,
 * it then reparents the low objects and starts the Gacchanko coroutine, keeping the handle in the
 * stage manager.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using HyperCasual;
using HyperCasual.Vibration;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(_StageManager))]
public class StageAnimationsA : StageAnimation {
	float gacchankoTimer;
	bool timerON;

	void Awake () {
		base.Awake ();
	}

	void Start () {
		base.Start ();
		// Listeners are added in Start, so events raised before this component's Start are not
		// received.
		_stageManager.onGacchankoReady.AddListener (ReadyCallBack);
		_stageManager.onGacchankoNOTReady.AddListener (NOTReadyCallBack);
		_stageManager.onRotFinish.AddListener (Appropreate);
	}

	void Update () {
		if (timerON) {
			gacchankoTimer += Time.deltaTime;
			if (gacchankoTimer > Values.gacchankoWaitTime) {
				TryGacchanko ();
			}
		}
	}

	//Callback(Event連動)
	public void ReadyCallBack () {
		gacchankoTimer = 0f;
		timerON = true;
	}

	//Callback(Event連動)
	public void NOTReadyCallBack () {
		gacchankoTimer = 0f;
		timerON = false;
	}


	//Callback(Event連動)
	public void TryGacchanko () {
		// The timer is switched off first, so Update calls this only once per ready signal, even
		// when the stage state blocks the start.
		gacchankoTimer = 0f;
		timerON = false;
		//ステージがクリア済みでなければやる
		if (!_stageManager.cleared && _stageManager.playing) {

			_stageManager.SetParentOfLowObjectAsStageTransform ();

			_stageManager.Coroutine = StartCoroutine (Gacchanko ());
		}
	}

	private void RotateCallBack () {
		_stageManager.onRotFinish.Invoke ();
		SettingsObject<VibrationManager>.Instance.Vibrate (VibrationManager.VibrationType.ImpactMedium);
	}

	private void Appropreate () {
		//回転確定
		Vector3 tmpEuler = _stageManager.MoveObject.transform.eulerAngles;

		// Unity reports euler angles in the range 0 to 360, so each axis is rounded on a
		// non-negative value; 93 becomes 90.
		float xAngle = Get90RoundAngle (tmpEuler.x);
		float yAngle = Get90RoundAngle (tmpEuler.y);
		float zAngle = Get90RoundAngle (tmpEuler.z);

		Quaternion newRotation = Quaternion.Euler (xAngle, yAngle, zAngle);
		_stageManager.MoveObject.transform.rotation = newRotation;
	}

	//角度を90の倍数に切る
	private float Get90RoundAngle (float val) {
		float check90 = val / 90f;
		float sign = Mathf.Sign (check90);
		int counts = Mathf.Abs (Mathf.FloorToInt (check90));
		float surplus = Mathf.Abs (check90) - counts;

		// Halves round up: 135 gives 1.5, counts 1 and surplus 0.5, so the result is 180. 200
		// gives a surplus of about 0.22, so it also becomes 180.
		if (surplus < 0.5f) {
			Debug.Log (val.ToString () + "," + ((counts * sign) * 90).ToString ());
			return (counts * sign) * 90;
		} else {
			Debug.Log (val.ToString () + "," + (((counts + 1) * sign) * 90).ToString ());
			return ((counts + 1) * sign) * 90;
		}
	}
}
