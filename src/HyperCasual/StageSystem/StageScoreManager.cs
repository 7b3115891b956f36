/*
 * Records stage progress. Success raises the stored highest cleared stage ID and saves it at once,
 * while StartStage only keeps the current ID in memory. MaxClearStageID reads PlayerPrefs on each
 * access, so it sees any write to the same key.
 */
namespace HyperCasual.StageSystem
{
    /// <summary>
    /// Keeps the highest cleared stage ID in PlayerPrefs (0 for a new player).
    /// </summary>
    public class StageScoreManager
    {
        private static readonly string MAX_CLEAR_STAGE_ID_KEY = "MaxClearStageID";

        public static StageScoreManager Default { get; } = new StageScoreManager();

        public int MaxClearStageID
        {
            get { return UnityEngine.PlayerPrefs.GetInt(MAX_CLEAR_STAGE_ID_KEY, 0); }
        }

        // ステージ中の番号
        public int CurrentStageID { get; private set; }

        public void StartStage(int stageID)
        {
            CurrentStageID = stageID;
        }

        public void Success(int stageID, long score, int star)
        {
            // Clearing a stage at or below the record leaves it unchanged.
            if (stageID > MaxClearStageID)
            {
                UnityEngine.PlayerPrefs.SetInt(MAX_CLEAR_STAGE_ID_KEY, stageID);
                UnityEngine.PlayerPrefs.Save();
            }
        }
    }
}
