using UnityEngine;

namespace HyperCasual
{
    /// <summary>
    /// An achievement unlocked by clearing a level of the free pack.
    /// </summary>
    public class AchievementBase : ScriptableObject
    {
        public string description = "Clear level {0}";
        public int requiredClearStage = 1;

        public virtual bool IsUnlocked
        {
            get { return StageSystem.StageScoreManager.Default.MaxClearStageID >= requiredClearStage; }
        }

        public virtual string GetDescription()
        {
            return string.Format(description, requiredClearStage);
        }
    }
}
