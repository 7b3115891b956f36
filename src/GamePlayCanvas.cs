/*
 * Toggles the alpha of the no-ads item image on the gameplay canvas, reached through its singleton
 * base.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ゲーム画面のキャンバス
/// </summary>
public class GamePlayCanvas : HyperCasual.SingletonMonoBehaviour<GamePlayCanvas>
{
    /// <summary>
    /// 広告を消すのイメージ
    /// </summary>
    [SerializeField, Header("広告を消すのイメージ")]
    private Image noAdsItemImage;

    #region メソッド

    /// <summary>
    /// 広告削除を提案する
    /// </summary>
    public void OnSuggestNoAds()
    {
        // Color is a struct, so it is copied, its alpha changed and written back. Suggesting hides
        // the image (alpha 0), and finishing restores it (alpha 1).
        var color = this.noAdsItemImage.color;
        color.a = 0f;
        this.noAdsItemImage.color = color;
    }

    /// <summary>
    /// 広告削除の提案を終了する
    /// </summary>
    public void OnSuggestNoAdsFinish()
    {
        var color = this.noAdsItemImage.color;
        color.a = 1f;
        this.noAdsItemImage.color = color;
    }

    #endregion メソッド
}
