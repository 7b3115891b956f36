/// <summary>
/// Timings in seconds.
/// </summary>
public static class Values
{
    // リワード広告を提案するまでのプレイ時間
    public static float suggestRewardTime = 30f;
    // 押しっぱなしで自動スワイプが始まるまで
    public static float autoRotateStartTime = 0.5f;
    // 自動スワイプの間隔（0.18秒のスワイプ制限より長く）
    public static float autoRotateInterval = 0.25f;
    // 正解の角度で止まってからがっちゃんこするまで
    public static float gacchankoWaitTime = 0.5f;
}
