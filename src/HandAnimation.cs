/*
 * Plays a finger-swipe hint in one of four directions, together with a matching arrow image.
 * StartAnimationLoopWithSequence stores the direction in currentArrow and builds an endless
 * sequence that moves the hand from a direction-specific start to a target while fading it in,
 * then pauses. SetHandToFirstPos reads currentArrow to reset the hand's position and alpha, so the
 * direction has to be set before the move tween is built. ActivateArrow fades in one arrow and
 * fades out the other three. EndAnimationWithFadeOut kills the loop and hides the hand.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

//左下に表示するスマートフォンの指アニメーション
public class HandAnimation : MonoBehaviour
{

    //スマートフォン指
    [SerializeField] RectTransform _handRectTransform;
    [SerializeField] Image _image;


    //どのArrowを表示させるか
    [SerializeField] Image _upArrowImage;
    [SerializeField] Image _downArrowImage;
    [SerializeField] Image _rightArrowImage;
    [SerializeField] Image _leftArrowImage;


    private static readonly float movementValue;
    /// <summary>
    /// Anchored-position values. Down moves from (0,200) to (0,-650), up from (0,-500) to (0,200),
    /// right from (-300,-180) to (305,-180), and left from (300,-180) to (-305,-180).
    /// </summary>
    private static readonly float firstY = -180f;
    private static readonly float oneAnimLoopTime = 1.3f;
    private static readonly float fadeOutTime = 0.01f;
    private static readonly float fadeInTime = 0.25f;
    private static readonly float upTargetYPos = 200f;
    private static readonly float fadeoutTimeOfArrows = 0.5f;
    private static readonly float downTargetPos = -650f;
    private static readonly float rightTargetPos = 305f;
    private static readonly float leftTargetPos = -305f;
    private static readonly float loopWaitTime = 0.3f;


    private Sequence animationSequence;
    private Arrow currentArrow;

    private void Start()
    {
        // The 0.001 fade hides all four arrows almost at once, so none is visible until
        // ActivateArrow runs.
        FadeOut(_leftArrowImage, 0.001f);
        FadeOut(_upArrowImage, 0.001f);
        FadeOut(_downArrowImage, 0.001f);
        FadeOut(_rightArrowImage, 0.001f);
    }


    //ゲームスタートしたときに１回だけ再生するとき
    public void StartAnimationOneShot(Arrow arrow)
    {
    }

    //ループのアニメーションを作る時に使用
    public void StartAnimationLoopWithSequence(Arrow arrow)
    {
        // Must come before the switch, because GetMoveTween calls SetHandToFirstPos, which picks
        // the start point from currentArrow.
        currentArrow = arrow;
        switch (arrow)
        {
            // Each cycle is a 1.3 move, joined by a 0.25 fade-in that starts with it, followed by
            // a 0.3 pause: 1.6 in all, repeated without end.
            case Arrow.DOWNARROW:
                animationSequence
                = DOTween.Sequence()
                        .Append(GetMoveTween(0f, downTargetPos))
                        .Join(GetFadeIn())
                        .AppendInterval(loopWaitTime)
                        .SetLoops(-1);
                break;

            case Arrow.UPARROW:
                animationSequence
                = DOTween.Sequence()
                        .Append(GetMoveTween(0f, upTargetYPos))
                        .Join(GetFadeIn())
                        .AppendInterval(loopWaitTime)
                        .SetLoops(-1);
                break;

            case Arrow.RIGHTARROW:
                animationSequence
                = DOTween.Sequence()
                        .Append(GetMoveTween(rightTargetPos, firstY))
                        .Join(GetFadeIn())
                        .AppendInterval(loopWaitTime)
                        .SetLoops(-1);
                break;

            case Arrow.LEFTARROW:
                animationSequence
                = DOTween.Sequence()
                        .Append(GetMoveTween(leftTargetPos, firstY))
                        .Join(GetFadeIn())
                        .AppendInterval(loopWaitTime)
                        .SetLoops(-1);
                break;

        }
        animationSequence.Restart();
    }

    private Tween GetMoveTween(float x, float y)
    {
        // Puts the hand at the direction's start point and makes it invisible before the move
        // tween is created, so the swipe starts from that point.
        SetHandToFirstPos();

        // The false argument turns off snapping to whole-number positions. On completion the hand
        // jumps back to its start and goes transparent, ready for the next cycle.
        return _handRectTransform.DOAnchorPos(new Vector2(x, y), oneAnimLoopTime, false)
                                            .SetEase(Ease.OutQuad)
                                            .OnComplete(() => SetHandToFirstPos());
    }

    private Tween GetFadeIn()
    {
        // The alpha is set to 0 at once and then tweened to 1, while the RGB values stay as they
        // were.
        _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, 0);
        return DOTween.ToAlpha(() => _image.color, color => _image.color = color, 1, fadeInTime);
    }

    private void SetHandToFirstPos()
    {
        switch (currentArrow)
        {

            case Arrow.DOWNARROW:
                _handRectTransform.anchoredPosition = new Vector2(0f, 200f);
                break;

            case Arrow.UPARROW:
                _handRectTransform.anchoredPosition = new Vector2(0f, -500f);
                break;

            case Arrow.RIGHTARROW:
                _handRectTransform.anchoredPosition = new Vector2(-300f, firstY);
                break;

            case Arrow.LEFTARROW:
                _handRectTransform.anchoredPosition = new Vector2(300f, firstY);
                break;

        }

        // Hiding the hand here keeps its jump back to the start point from being seen.
        _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, 0);
    }


    public void EndAnimationWithFadeOut()
    {
        animationSequence.Kill();
        SetHandToFirstPos();
        // A zero-duration tween, so the hand's alpha ends at 0 with no visible fade.
        DOTween.ToAlpha(() => _image.color, color => _image.color = color, 0f, 0f);
    }

    /// <summary>
    /// The chosen arrow fades in and the other three fade out, each over 0.5.
    /// </summary>
    public void ActivateArrow(Arrow arrow)
    {
        switch (arrow)
        {
            case Arrow.DOWNARROW:
                FadeIn(_downArrowImage, fadeoutTimeOfArrows);
                FadeOut(_upArrowImage, fadeoutTimeOfArrows);
                FadeOut(_rightArrowImage, fadeoutTimeOfArrows);
                FadeOut(_leftArrowImage, fadeoutTimeOfArrows);
                break;
            case Arrow.UPARROW:
                FadeIn(_upArrowImage, fadeoutTimeOfArrows);
                FadeOut(_rightArrowImage, fadeoutTimeOfArrows);
                FadeOut(_downArrowImage, fadeoutTimeOfArrows);
                FadeOut(_leftArrowImage, fadeoutTimeOfArrows);
                break;
            case Arrow.RIGHTARROW:
                FadeIn(_rightArrowImage, fadeoutTimeOfArrows);
                FadeOut(_upArrowImage, fadeoutTimeOfArrows);
                FadeOut(_downArrowImage, fadeoutTimeOfArrows);
                FadeOut(_leftArrowImage, fadeoutTimeOfArrows);
                break;
            case Arrow.LEFTARROW:
                FadeIn(_leftArrowImage, fadeoutTimeOfArrows);
                FadeOut(_upArrowImage, fadeoutTimeOfArrows);
                FadeOut(_rightArrowImage, fadeoutTimeOfArrows);
                FadeOut(_downArrowImage, fadeoutTimeOfArrows);
                break;
        }

    }

    public void FadeOutHand()
    {
        // Only the hand's alpha is tweened; its position and any running loop sequence are left as
        // they are.
        float animationTime = 0.5f;
        DOTween.ToAlpha(() => _image.color, color => _image.color = color, 0f, animationTime);
    }

    private void FadeOut(Image targetImage, float time)
    {
        // Only alpha changes, toward 0 over the given time; the image's RGB is kept.
        DOTween.ToAlpha(() => targetImage.color, color => targetImage.color = color, 0f, time);
    }

    private void FadeIn(Image targetImage, float time)
    {
        DOTween.ToAlpha(() => targetImage.color, color => targetImage.color = color, 1f, time);
    }

}
