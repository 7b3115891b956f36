using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the Game object. Turns the moving piece by the fewest straight 90° turns (the ones the swipes make) to the
/// rotation nearest the current answer's angle; the stage's ready timer then joins it.
/// </summary>
public class AutoGacchanko : MonoBehaviour
{
    private static readonly Arrow[] turns = { Arrow.RIGHTARROW, Arrow.LEFTARROW, Arrow.UPARROW, Arrow.DOWNARROW };
    private const int maxTimes = 24;

    private _StageManager stageManager;
    private bool running;
    private int times;
    private Coroutine nextTurn;

    public void StartAutoGacchanko(_StageManager manager)
    {
        stageManager = manager;
        running = true;
        times = 0;
        MakeNextTurn();
    }

    /// <summary>
    /// onRotFinish: a turn has ended, so the next one of the run follows.
    /// </summary>
    public void CountTimes()
    {
        if (!running)
        {
            return;
        }
        times++;
        MakeNextTurn();
    }

    /// <summary>
    /// onGacchankoCoroutineStart: the join has begun, so the run ends.
    /// </summary>
    public void EndAutoSwipe()
    {
        running = false;
        if (nextTurn != null)
        {
            StopCoroutine(nextTurn);
            nextTurn = null;
        }
    }

    private void MakeNextTurn()
    {
        if (nextTurn != null)
        {
            StopCoroutine(nextTurn);
        }
        nextTurn = StartCoroutine(NextTurn());
    }

    private IEnumerator NextTurn()
    {
        // One frame later, so a turn never starts inside the callback of the one before.
        yield return null;
        nextTurn = null;
        if (!running || stageManager == null)
        {
            yield break;
        }
        if (!stageManager.playing || stageManager.cleared || times >= maxTimes)
        {
            running = false;
            yield break;
        }
        // A turn (or join) is under way; its onRotFinish brings the run back here.
        if (stageManager.Rotating)
        {
            yield break;
        }
        List<Arrow> path = FindFewestTurns(stageManager.MoveObject.transform.rotation);
        if (path.Count == 0)
        {
            running = false;
            yield break;
        }
        Turn(path[0]);
        // A turn the stage refuses (a tutorial step) ends the run.
        if (!stageManager.Rotating)
        {
            running = false;
        }
    }

    /// <summary>
    /// Breadth-first search over the rotations the turns reach: the path to the one nearest the answer, the fewest
    /// turns among equally near ones.
    /// </summary>
    private List<Arrow> FindFewestTurns(Quaternion start)
    {
        Quaternion target = Quaternion.Euler(stageManager.GetCurrentAnswerAngle());
        var states = new List<Quaternion> { start };
        var paths = new List<List<Arrow>> { new List<Arrow>() };
        int nearest = 0;
        for (int i = 0; i < states.Count; i++)
        {
            // Found later means more turns, so it wins only when clearly nearer.
            if (Quaternion.Angle(states[i], target) < Quaternion.Angle(states[nearest], target) - 0.01f)
            {
                nearest = i;
            }
            foreach (Arrow arrow in turns)
            {
                Quaternion next = TurnRotation(arrow) * states[i];
                if (states.Exists(state => Quaternion.Angle(state, next) < 1f))
                {
                    continue;
                }
                states.Add(next);
                paths.Add(new List<Arrow>(paths[i]) { arrow });
            }
        }
        return paths[nearest];
    }

    /// <summary>
    /// The world turn each swipe gives: right/left about Y by -90/+90, up/down about X by +90/-90.
    /// </summary>
    private static Quaternion TurnRotation(Arrow arrow)
    {
        switch (arrow)
        {
            case Arrow.RIGHTARROW:
                return Quaternion.Euler(0f, -90f, 0f);
            case Arrow.LEFTARROW:
                return Quaternion.Euler(0f, 90f, 0f);
            case Arrow.UPARROW:
                return Quaternion.Euler(90f, 0f, 0f);
            default:
                return Quaternion.Euler(-90f, 0f, 0f);
        }
    }

    /// <summary>
    /// Makes the turn as the swipe does; StageAnimationForAnimals has turns of its own (about the piece's centre).
    /// </summary>
    private void Turn(Arrow arrow)
    {
        StageAnimation stageAnimation = stageManager.appliedStageAnimation;
        StageAnimationForAnimals animals = stageAnimation as StageAnimationForAnimals;
        switch (arrow)
        {
            case Arrow.RIGHTARROW:
                if (animals != null) animals.RotateRightLowObject(); else stageAnimation.RotateRightLowObject();
                break;
            case Arrow.LEFTARROW:
                if (animals != null) animals.RotateLeftLowObject(); else stageAnimation.RotateLeftLowObject();
                break;
            case Arrow.UPARROW:
                if (animals != null) animals.RotateUpLowObject(); else stageAnimation.RotateUpLowObject();
                break;
            case Arrow.DOWNARROW:
                if (animals != null) animals.RotateDownLowObject(); else stageAnimation.RotateDownLowObject();
                break;
        }
    }
}
