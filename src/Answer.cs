using System;
using UnityEngine;

/// <summary>
/// One join of a stage: where the upper piece goes, the rotations (Euler) that count as ready, and for stacking stages
/// the turn and place of the stack afterwards.
/// </summary>
[Serializable]
public class Answer
{
    public Vector3 answerPosition;
    public Vector3[] answerAngles = new Vector3[0];
    public float afterGacchankoCoroutineAngle;
    public Vector3 axisAfterGacchankoRotation;
    public Vector3 nextLowPos;
}
