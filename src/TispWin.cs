/*
 * Singleton that shows a short tip: ShowTisp sets the text and plays the assigned Animation, and
 * Instance stays null until Awake runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class TispWin : MonoBehaviour
{
    static TispWin instance;

    public static TispWin Instance => instance;

    public Animation ani;

    public Text tispTxt;

    private void Awake()
    {
        instance = this;
    }


    public void ShowTisp(string msg)
    {
        tispTxt.text = msg;
        ani.Play();
    }
}
