using UnityEngine;

/// <summary>
/// Beside the _StageManager of a tutorial stage: only the taught direction of the current step turns the piece, and the
/// hand on the tutorial canvas shows that step. After the last step every straight swipe turns.
/// </summary>
[RequireComponent(typeof(_StageManager))]
public class TutorialManager : MonoBehaviour
{
    [SerializeField, Header("教える順のスワイプ")]
    private Arrow[] steps = new Arrow[0];

    private int currentStep;
    private _StageManager stageManager;
    private HandAnimation handAnimation;

    private void Awake()
    {
        stageManager = GetComponent<_StageManager>();
    }

    private void Start()
    {
        // The hand lives on the scene's tutorial canvas.
        handAnimation = FindObjectOfType<HandAnimation>();
        ShowStep();
    }

    public bool CheckSwipeIsActivated(Arrow arrow)
    {
        if (currentStep >= steps.Length)
        {
            return true;
        }
        // A swipe during a turn turns nothing, so it does not use up the step.
        if (arrow != steps[currentStep] || stageManager.Rotating)
        {
            return false;
        }
        currentStep++;
        ShowStep();
        return true;
    }

    private void ShowStep()
    {
        if (handAnimation == null)
        {
            return;
        }
        // Stops the loop of the previous step before the next one starts.
        handAnimation.EndAnimationWithFadeOut();
        if (currentStep < steps.Length)
        {
            handAnimation.ActivateArrow(steps[currentStep]);
            handAnimation.StartAnimationLoopWithSequence(steps[currentStep]);
        }
    }
}
