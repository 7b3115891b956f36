using UnityEngine;

/// <summary>
/// Draws the colour set and the random stage. The stage drawn at the last clear is saved, and the next draw avoids it.
/// </summary>
public class RandomFactory : HyperCasual.SingletonMonoBehaviour<RandomFactory>
{
    private static readonly string LAST_RANDOM_NUM_KEY = "lastRandomNum";

    private int lastStageNum = -1;

    public int GetRandomNumberForColor(int count)
    {
        return Random.Range(0, count);
    }

    public int GetRandomNumberForStage(int count)
    {
        int saved = PlayerPrefs.GetInt(LAST_RANDOM_NUM_KEY, -1);
        int stageNum;
        if (count > 1 && saved >= 0 && saved < count)
        {
            // Draws from the others and skips over the saved number.
            stageNum = Random.Range(0, count - 1);
            if (stageNum >= saved)
            {
                stageNum++;
            }
        }
        else
        {
            stageNum = Random.Range(0, count);
        }
        lastStageNum = stageNum;
        return stageNum;
    }

    public void SaveRandomNum()
    {
        if (lastStageNum >= 0)
        {
            PlayerPrefs.SetInt(LAST_RANDOM_NUM_KEY, lastStageNum);
            PlayerPrefs.Save();
        }
    }
}
