/*
 * Waits for a down swipe: the constructor subscribes a callback to the input manager's down-swipe
 * event, and the callback sets Activated, which ends the WaitForSwipe loop.
 */
using System.Collections;
using System.Collections.Generic;
using SolroTix;
using TMPro;
using UnityEngine;

public class DownSwipeWaitState : State
{
    //activatedはfalseのまま
    public DownSwipeWaitState()
    {
        Activated = false;
        SingletonMonobehaviour<GacchankoInputManager>.Instance.onDownSwipe.AddListener(onSwipeCallBack);
    }
    public override bool Activated { get; set; }

    public override IEnumerator WaitForSwipe()
    {
        while (!Activated)
        {
            yield return null;
        }
        // One more frame passes after the flag is seen before the coroutine ends.
        yield return null;
    }

    private void onSwipeCallBack()
    {
        Activated = true;
    }
}
