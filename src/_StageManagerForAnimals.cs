/*
 * Stage manager variant that always uses StageAnimationForAnimals, whatever the collider-center
 * setting says.
 */
using UnityEngine;
using DG.Tweening;
using SolroTix;

public class _StageManagerForAnimals : _StageManager
{
    private new void Awake() {
        base.Awake();
    }

    protected override void SetStageAnim(){
        appliedStageAnimation = gameObject.GetComponent<StageAnimationForAnimals>();
    }
}
