/*
 * Shows, blinks and hides every object in ansObjList together. StartFlicking stops any running
 * blink, shows them with the given tint, then starts a coroutine that flips their active state
 * every flickInterval seconds. KillFlicking stops that coroutine and deactivates them all. Since
 * StartFlicking always calls KillFlicking first, only one blink coroutine is held in flicking at a
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hint images of a stage: shown tinted at start, blinking on request, hidden when the blinking is killed.
/// </summary>
public class AnswerImageDisplay : MonoBehaviour
{
    public List<GameObject> ansObjList = new List<GameObject>();

    [SerializeField] private float flickInterval = 0.3f;

    private Coroutine flicking;

    public void ShowAnsFirst(Color color)
    {
        foreach (GameObject ansObj in ansObjList)
        {
            ansObj.SetActive(true);
            // Objects without an Image are still activated, just not tinted.
            Image image = ansObj.GetComponent<Image>();
            if (image != null)
            {
                image.color = color;
            }
        }
    }

    public void StartFlicking(Color color)
    {
        KillFlicking();
        ShowAnsFirst(color);
        flicking = StartCoroutine(Flick());
    }

    public void KillFlicking()
    {
        if (flicking != null)
        {
            StopCoroutine(flicking);
            flicking = null;
        }
        SetVisible(false);
    }

    private IEnumerator Flick()
    {
        // Starts true to match ShowAnsFirst, so the first toggle after flickInterval hides them.
        bool visible = true;
        while (true)
        {
            yield return new WaitForSeconds(flickInterval);
            visible = !visible;
            SetVisible(visible);
        }
    }

    private void SetVisible(bool visible)
    {
        foreach (GameObject ansObj in ansObjList)
        {
            ansObj.SetActive(visible);
        }
    }
}
