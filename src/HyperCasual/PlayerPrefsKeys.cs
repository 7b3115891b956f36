/*
 * Key strings for PlayerPrefs entries, kept as compile-time constants.
 */
namespace HyperCasual
{
    public static class PlayerPrefsKeys
    {
        // 見たリワード広告の合計
        public const string KEY_TOTAL_REWARD_WATCHED = "TotalRewardWatched";
    }
}
