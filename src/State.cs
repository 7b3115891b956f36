/*
 * Abstract state with an activation flag and a swipe-waiting coroutine that subclasses must
 * implement.
 */
using System.Collections;
using System.Collections.Generic;

public abstract class State
{
    public abstract bool Activated { get; set; }
    public abstract IEnumerator WaitForSwipe();
}
