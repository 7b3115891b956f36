using System.Runtime.CompilerServices;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Show and Hide set the state at once; ShowFade and HideFade reach it by a short fade of alpha. A new call stops the
/// fade still running on the same group.
/// </summary>
public static class CanvasGroupExtensions
{
    private static readonly float fadeTime = 0.3f;
    private static readonly ConditionalWeakTable<CanvasGroup, Tween> fades = new ConditionalWeakTable<CanvasGroup, Tween>();

    public static void Show(this CanvasGroup canvasGroup)
    {
        SetState(canvasGroup, 1f, true);
    }

    public static void Hide(this CanvasGroup canvasGroup)
    {
        SetState(canvasGroup, 0f, false);
    }

    public static void ShowFade(this CanvasGroup canvasGroup)
    {
        Fade(canvasGroup, 1f, true);
    }

    public static void HideFade(this CanvasGroup canvasGroup)
    {
        Fade(canvasGroup, 0f, false);
    }

    private static void SetState(CanvasGroup canvasGroup, float alpha, bool visible)
    {
        KillFade(canvasGroup);
        canvasGroup.alpha = alpha;
        canvasGroup.interactable = visible;
        canvasGroup.blocksRaycasts = visible;
    }

    private static void Fade(CanvasGroup canvasGroup, float alpha, bool visible)
    {
        KillFade(canvasGroup);
        canvasGroup.interactable = visible;
        canvasGroup.blocksRaycasts = visible;
        Tween fade = DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, alpha, fadeTime);
        fades.AddOrUpdate(canvasGroup, fade);
    }

    private static void KillFade(CanvasGroup canvasGroup)
    {
        if (fades.TryGetValue(canvasGroup, out Tween fade))
        {
            fade.Kill();
            fades.Remove(canvasGroup);
        }
    }
}
